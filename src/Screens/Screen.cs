using Dunjax.Attributes;
using Dunjax.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Nuclex.Input;
using Nuclex.Input.Devices;

namespace DunjaxXNA.Screens
{
	/// <summary>
	/// A screen of the game, which draws itself and reads the user's input.
	/// </summary>
	public abstract class Screen : DrawableGameComponent
	{
		#region Data members
		/// <summary>The most numbered buttons that a gamepad is asked for.</summary>
		private const int gamePadButtons = 32;
		/// <summary>Gives the back buffer's size.</summary>
		protected readonly GraphicsDeviceManager graphics;
		/// <summary>Draws the screen.</summary>
		protected readonly SpriteBatch spriteBatch;
		/// <summary>The font of the screen's text.</summary>
		protected readonly SpriteFont font;
		/// <summary>Gives the gamepad.</summary>
		protected readonly InputManager input;
		/// <summary>Where the base library draws, through the sprite batch.</summary>
		protected readonly IDrawingArea drawingArea;
		/// <summary>The input of this frame and of the last.</summary>
		private KeyboardState keyboard, oldKeyboard;
		private GamePadState gamePad, oldGamePad;
		private ExtendedGamePadState extendedGamePad, oldExtendedGamePad;
		#endregion
		#region Code
		/// <summary>
		/// Constructor.
		/// </summary>
		[Constructor]
		protected Screen(Game game, GraphicsDeviceManager graphics, SpriteBatch spriteBatch, SpriteFont font, InputManager input)
			: base(game)
		{
			this.graphics = graphics;
			this.spriteBatch = spriteBatch;
			this.font = font;
			this.input = input;
			this.drawingArea = new DrawingArea(spriteBatch, font);
		}

		/// <summary>
		/// Makes the screen run and show; the input as it stands counts as the last frame's, so
		/// the press that showed the screen is not taken again.
		/// </summary>
		public void Show()
		{
			this.ReadInputState();
			this.SetOldInputState();
			this.Enabled = true;
			this.Visible = true;
			this.Shown();
		}

		/// <summary>
		/// Stops the screen running and showing.
		/// </summary>
		public void Hide()
		{
			this.Enabled = false;
			this.Visible = false;
		}

		/// <summary>
		/// Hook called when the screen is shown.
		/// </summary>
		protected virtual void Shown() {}

		/// <summary>
		/// Reads this frame's keyboard and gamepad state.
		/// </summary>
		protected void ReadInputState()
		{
			IGamePad pad = this.input.GetGamePad(ExtendedPlayerIndex.Five);
			this.keyboard = Keyboard.GetState();
			this.gamePad = pad.GetState();
			this.extendedGamePad = pad.GetExtendedState();
		}

		/// <summary>
		/// Keeps this frame's input as the last frame's.
		/// </summary>
		protected void SetOldInputState()
		{
			this.oldKeyboard = this.keyboard;
			this.oldGamePad = this.gamePad;
			this.oldExtendedGamePad = this.extendedGamePad;
		}

		/// <summary>
		/// Returns whether the key went down this frame.
		/// </summary>
		protected bool WasKeyPressed(Keys key)
		{
			return this.keyboard.IsKeyDown(key) && this.oldKeyboard.IsKeyUp(key);
		}

		/// <summary>
		/// Returns whether the gamepad button went down this frame.
		/// </summary>
		private bool WasButtonPressed(Buttons button)
		{
			return this.gamePad.IsButtonDown(button) && this.oldGamePad.IsButtonUp(button);
		}

		/// <summary>
		/// Returns whether Start went down this frame.
		/// </summary>
		protected bool WasStartButtonPressed()
		{
			return this.WasButtonPressed(Buttons.Start);
		}

		/// <summary>
		/// Returns whether the user asks to pause: Enter or Start.
		/// </summary>
		protected bool IsPauseSignaled()
		{
			return this.WasKeyPressed(Keys.Enter) || this.WasStartButtonPressed();
		}

		/// <summary>
		/// Returns whether Up went down this frame, on the keyboard or the D-pad.
		/// </summary>
		protected bool IsUpSignaled()
		{
			return this.WasKeyPressed(Keys.Up) || this.WasButtonPressed(Buttons.DPadUp);
		}

		/// <summary>
		/// Returns whether Down went down this frame, on the keyboard or the D-pad.
		/// </summary>
		protected bool IsDownSignaled()
		{
			return this.WasKeyPressed(Keys.Down) || this.WasButtonPressed(Buttons.DPadDown);
		}

		/// <summary>
		/// Returns the zero-based number of a gamepad button that went down this frame, else null.
		/// </summary>
		protected int? GetCommandButtonPressed()
		{
			for (int button = 0; button < gamePadButtons; button++)
			{
				if (this.extendedGamePad.IsButtonDown(button) && !this.oldExtendedGamePad.IsButtonDown(button))
				{
					return button;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns a key that went down this frame, else null.
		/// </summary>
		protected Keys? GetCommandKeyPressed()
		{
			foreach (Keys key in this.keyboard.GetPressedKeys())
			{
				if (this.oldKeyboard.IsKeyUp(key))
				{
					return key;
				}
			}
			return null;
		}
		#endregion
	}
}
