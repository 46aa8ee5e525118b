using System;
using System.IO;
using System.Xml.Serialization;
using Dunjax.Attributes;
using Dunjax.Entities.Beings.Player;
using Dunjax.Entities.Beings.Player.Concrete.Ammo;
using Dunjax.Images;
using Dunjax.Map;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Nuclex.Input;

namespace DunjaxXNA.Screens
{
	/// <summary>
	/// Provides the facilities to pause a game and view/edit game settings.
	/// </summary>
	public class PauseScreen : Screen
	{
		#region Data members
        #region State-tracking
        /// <summary>true when the user is changing gamepad-button-to-command mappings, false otherwise.</summary>
		private bool changingButtons = false;
		/// <summary>true when the user is changing keyboard-key-to-command mappings, false otherwise.</summary>
		private bool changingKeys = false;
		/// <summary>The currently selected choice.</summary>
        private int selectedChoice = 0;
        /// <summary>The current command (as an index to commandsToChange) being changed.</summary>
		private int currentCommandToChange = 0;
		#endregion
		#region Settings
        /// <summary>The filename for a settings file.</summary>
        private static readonly string settingsFilename = "settings.xml";
        /// <summary>
        /// Provides a structure to store game settings.
        /// </summary>
        [Serializable]
        public class Settings
        {
            /// <summary>
            /// Field names and types form the XML layout of the settings file, so renaming or
            /// retyping one stops older files from loading into that field.
            /// </summary>
            public Keys JumpKey;
            public Keys FireKey;
            public Keys SwingKey;
            public Keys SwitchGunsKey;
            /// <summary>
            /// Button fields hold zero-based indices for the extended gamepad state, not XNA
            /// Buttons values.
            /// </summary>
            public int JumpButton;
            public int FireButton;
            public int SwingButton;
            public int SwitchGunsButton;
        }
		#endregion
		#region Text
		/// <summary>
		/// The choices.
		/// </summary>
        private readonly string[] choices = new string[] { "- - -", "Change command buttons", "Change command keys" };
        /// <summary>
        /// The commands.
        /// </summary>
		private readonly string[] commandsToChange = new string[] { "Jump", "Fire", "Swing sword", "Switch guns" };
		#endregion
		#endregion
		#region Code
		/// <summary>
		/// Runs before any PauseScreen exists, so saved mappings replace the defaults in UserInput
		/// and GamePad before play reads them.
		/// </summary>
		[Constructor]
		static PauseScreen()
		{
			// A missing settings file raises an IOException and malformed XML an
			// InvalidOperationException; either leaves the defaults in place.
			try
			{
				LoadSettings();
			}
			catch (Exception e) when (e is IOException || e is InvalidOperationException)
			{
				Console.WriteLine("Could not load settings file.");
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Constructor]
		public PauseScreen(Game game, GraphicsDeviceManager graphics, SpriteBatch spriteBatch, SpriteFont font, InputManager input) : base(game, graphics, spriteBatch, font, input) {}

		/// <summary>
		/// Advances the game state -- check for user input.
		/// </summary>
        /// <param name="gameTime">Timing information.</param>
        public override void Update(GameTime gameTime)
        {
            // Input is read once here and old state stored afterwards, so each handler below sees
            // a press only on the frame it begins.
            this.ReadInputState();
            if (this.changingButtons)
            {
                this.UpdateWhenChangingButtons();
            }
            else if (this.changingKeys)
            {
                this.UpdateWhenChangingKeys();
            }
            else
            {
                // Only one mode runs per frame; choosing a menu item sets a mode flag that takes
                // effect next frame, so that same press is not taken as the first mapping.
                this.UpdateMainScreen();
            }

            this.SetOldInputState();
            base.Update(gameTime);
		}

		/// <summary>
		/// Configures the main screen, reacting to user input.
		/// </summary>
		private void UpdateMainScreen()
		{
		    // unpause the game
		    if (WasKeyPressed(Keys.Space) || WasStartButtonPressed())
		    {
		        // Raises the event directly, so something must subscribe to Exited before the
		        // first Update or this line throws.
		        Exited(this, null);
		        return;
		    }

		    // change the currently selected choice
		    if (IsUpSignaled())
		    {
		        // Up and down wrap, so with three choices, going up from 0 gives 2 and going down
		        // from 2 gives 0.
		        selectedChoice--;
		        if (selectedChoice < 0)
		        {
		            selectedChoice = choices.Length - 1;    // wrap from top to bottom
		        }
		    }
		    else if (IsDownSignaled())
		    {
		        selectedChoice++;
		        if (selectedChoice >= choices.Length)
		        {
		            selectedChoice = 0;    // wrap from bottom to top
		        }
		    }

		    // react to a selection
		    if (GetCommandButtonPressed() != null || WasKeyPressed(Keys.Enter))
		    {
		        // Choice 0 is the placeholder "- - -", so confirming it does nothing.
		        switch (selectedChoice)
		        {
		            case 1:
		                // start editing the button mappings
		                currentCommandToChange = 0;
		                changingButtons = true;
		                break;

		            case 2:
		                // start editing the keyboard mappings
		                currentCommandToChange = 0;
		                changingKeys = true;
		                break;
		            default:
		                // do nothing
		                break;
		        }
		    }
		}

		/// <summary>
		/// Reacts to user input when changing gamepad buttons.
		/// </summary>
        private void UpdateWhenChangingButtons()
        {
            int? pressed = GetCommandButtonPressed();
			if (pressed != null)
			{
                int button = pressed.Value;
				// The post-increment assigns the command at the old index and moves to the next,
				// so the order of cases must match commandsToChange.
				switch (currentCommandToChange++)
				{
					case 0:
                        GamePad.JumpButton = button;
						break;
					case 1:
                        GamePad.FireButton = button;
						break;
					case 2:
                        GamePad.SwingButton = button;
						break;
					case 3:
                        GamePad.SwitchGunsButton = button;
						break;
				}
				// The file is written only after all four commands get a value; leaving midway
				// keeps the changes in memory only.
				if (currentCommandToChange >= commandsToChange.Length)
				{
                    SaveSettings();
                    changingButtons = false;
				}
			}
		}

		/// <summary>
		/// Reacts to user input when changing keyboard keys.
		/// </summary>
        private void UpdateWhenChangingKeys()
        {
            Keys? pressed = GetCommandKeyPressed();
            if (pressed != null)
            {
                Keys key = pressed.Value;
                // Same ordering as the button case: Jump, Fire, Swing, Switch guns, matching
                // commandsToChange.
                switch (currentCommandToChange++)
                {
                    case 0:
                        UserInput.JumpKey   = key;
                        break;
                    case 1:
                        UserInput.FireKey = key;
                        break;
                    case 2:
                        UserInput.SwingKey  = key;
                        break;
                    case 3:
                        UserInput.SwitchGunsKey = key;
                        break;
                }
                if (currentCommandToChange >= commandsToChange.Length)
                {
                    SaveSettings();
                    changingKeys = false;
                }
            }
        }
        #region Event exited
        /// <summary>
        /// Event that is fired when this screen is exited.
        /// </summary>
        public event EventHandler Exited;
        #endregion

		/// <summary>
		/// Draws the game state.
		/// </summary>
        /// <param name="gameTime">Timing information.</param>
		public override void Draw(GameTime gameTime)
		{
			GraphicsDevice.Clear(Color.Black);
			{
				// draw game state
				if (changingButtons || changingKeys)
				{
					// currentCommandToChange always stays below commandsToChange.Length here,
					// because the mode flag is cleared on the same frame the index reaches the
					// end.
					DrawWhenChangingCommands();
				}
                else
                {
                    DrawMainScreen();
                }
                base.Draw(gameTime);
            }
		}

		private void DrawMainScreen()
		{
			{
                this.spriteBatch.Begin();
				{
					int x = this.graphics.PreferredBackBufferWidth / 2;
					int y = 50;

					this.spriteBatch.DrawString(this.font, "PAUSED", new Vector2(x - this.font.MeasureString("PAUSED").X / 2, y), Color.White);

                    // draw current commandname/button/key mappings
                    var commandKeys = new[] { Enum.GetName(typeof(Keys), UserInput.JumpKey), Enum.GetName(typeof(Keys), UserInput.FireKey), Enum.GetName(typeof(Keys), UserInput.SwingKey), Enum.GetName(typeof(Keys), UserInput.SwitchGunsKey) };

					// Button numbers show one-based, so index 2 prints as 3. Key names are padded
					// by 15 minus half their length; for example "Space" (5 characters) gets 13
					// spaces.
					string s = "" +
						"Command:      Gamepad button:    Keyboard:" + "\n" +
						"Jump                 " + (GamePad.JumpButton + 1) + new string(' ', 15 - commandKeys[0].Length / 2) + commandKeys[0] + "\n" +
						"Fire                 " + (GamePad.FireButton + 1) + new string(' ', 15 - commandKeys[1].Length / 2) + commandKeys[1] + "\n" +
						"Swing sword          " + (GamePad.SwingButton + 1) + new string(' ', 15 - commandKeys[2].Length / 2) + commandKeys[2] + "\n" +
						"Switch guns          " + (GamePad.SwitchGunsButton + 1) + new string(' ', 15 - commandKeys[3].Length / 2) + commandKeys[3] + "\n";
                    this.spriteBatch.DrawString(this.font, s, new Vector2(x - this.font.MeasureString(s).X / 2, y + 60), Color.Gray);

                    for (int i = 0; i < this.choices.Length; i++)
                    {
                        string choice = this.choices[i];

                        // Rows are placed one font line apart below the table, and the selected
                        // row is yellow.
                        this.spriteBatch.DrawString(this.font, choice, new Vector2(x - this.font.MeasureString(choice).X / 2, y + 210 + i * this.font.LineSpacing), i == this.selectedChoice ? Color.Yellow : Color.White);
                    }

                    string helpString = "Press Start or Space to resume";
                    this.spriteBatch.DrawString(this.font, helpString, new Vector2(x - this.font.MeasureString(helpString).X / 2, y + 320), Color.White);
				}
                this.spriteBatch.End();
			}
		}

		/// <summary>
		/// Draws waiting-for-user-input screen when changing commands.
		/// </summary>
		private void DrawWhenChangingCommands()
		{
            this.spriteBatch.Begin();
			{
				int x = this.graphics.PreferredBackBufferWidth / 2;

				string prompt = "Press " + (changingButtons ? "button" : "key") + " for command: " + commandsToChange[currentCommandToChange];
                this.spriteBatch.DrawString(this.font, prompt, new Vector2(x - this.font.MeasureString(prompt).X / 2, 200), Color.White);
			}
            this.spriteBatch.End();
		}

		/// <summary>
		/// <see cref="Screen.Show">Parent</see>
		/// </summary>
		[HookOverride]
		protected override void Shown()
		{
			// The menu cursor returns to the first choice each time the pause screen opens; the
			// mappings remain.
			this.selectedChoice = 0;
		}

        /// <summary>
        /// Saves our settings to a file.
        /// </summary>
        private static void SaveSettings()
        {
            // File.Create truncates any existing file, and the stream is closed only if
            // serialization succeeds.
            FileStream fs = File.Create(settingsFilename);

            var serializer = new XmlSerializer(typeof(Settings));
            serializer.Serialize(fs, new Settings
                                         {
                                             JumpKey = UserInput.JumpKey,
                                             FireKey = UserInput.FireKey,
                                             SwingKey = UserInput.SwingKey,
                                             SwitchGunsKey = UserInput.SwitchGunsKey,
                                             JumpButton = GamePad.JumpButton,
                                             FireButton = GamePad.FireButton,
                                             SwingButton = GamePad.SwingButton,
                                             SwitchGunsButton = GamePad.SwitchGunsButton
                                         });

            fs.Close();
        }

        /// <summary>
        /// Loads our settings from a file.
        /// </summary>
        private static void LoadSettings()
        {
            // Throws IOException when the file is missing, which the static constructor catches.
            using FileStream fs = File.OpenRead(settingsFilename);

            var serializer = new XmlSerializer(typeof(Settings));
            var settings = (Settings) serializer.Deserialize(fs);
            fs.Close();
            UserInput.JumpKey = settings.JumpKey;
            UserInput.FireKey = settings.FireKey;
            UserInput.SwingKey = settings.SwingKey;
            UserInput.SwitchGunsKey = settings.SwitchGunsKey;
            GamePad.JumpButton = settings.JumpButton;
            GamePad.FireButton = settings.FireButton;
            GamePad.SwingButton = settings.SwingButton;
            GamePad.SwitchGunsButton = settings.SwitchGunsButton;
        }
		#endregion
	}
}
