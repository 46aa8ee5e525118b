using System;
using System.IO;
using Dunjax.Attributes;
using Dunjax.Game;
using Dunjax.Images;
using Dunjax.Map;
using Dunjax.Geometry;
using Dunjax.Entities.Beings.Player;
using Dunjax.Entities.Beings.Player.Concrete.Ammo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Nuclex.Input;
using Microsoft.Xna.Framework.Media;

namespace DunjaxXNA.Screens
{
	/// <summary>
	/// Provides the facilities to run the game.
	/// </summary>
	public class ActionScreen : Screen
	{
		#region Data members
        #region Other
		/// <summary>Our game object.</summary>
		public IGame DunjaxGame { get; private set; }
		/// <summary>The game's first MapView.</summary>
		protected IMapView mapView;
		/// <summary>To display key quantity.</summary>
        protected IImage keyStatImage;
		/// <summary>To display armor quantity.</summary>
		protected IImage armorStatImage;
		/// <summary>To display pulse ammo.</summary>
		protected IImage pulseShotStatImage;
        /// <summary>To display grapeshot ammo.</summary>
		protected IImage grapeShotStatImage;
		/// <summary>Limits map drawing to the MapView area.</summary>
		protected RasterizerState mapViewRasterizerState;
		/// <summary>See method ReachedFinalRoomTrigger.</summary>
		protected bool finalRoomTriggerReached = false;
		/// <summary>Keep track of whether we paused.</summary>
		private bool paused;
		#endregion
		#endregion
		#region Code
		/// <summary>
		/// Constructor.
		/// </summary>
		[Constructor]
        public ActionScreen(Game game, GraphicsDeviceManager graphics, SpriteBatch spriteBatch, SpriteFont font, InputManager input)
			: base(game, graphics, spriteBatch, font, input)
		{
			// create draw objects
			this.DunjaxGame = GameFactory.CreateGame();
			// The map view must follow the game's map when a new level replaces it.
			this.DunjaxGame.NextLevelReady += NextLevelReady;
			// Subscribed on the first map's player here, and on each new map's player in
			// NextLevelReady.
			this.DunjaxGame.Map.Player.ReachedFinalRoomTrigger += ReachedFinalRoomTrigger;

            this.mapView = MapFactory.CreateMapView();
			// Sizes are cast to short, so back-buffer dimensions above 32767 would wrap.
			this.mapView.Size = GeometryFactory.CreateSize((short) graphics.PreferredBackBufferWidth, (short) graphics.PreferredBackBufferHeight);
            this.mapView.Map = this.DunjaxGame.Map;
            // Leaves the bottom font line for the stats bar; for example, a 600-pixel height with
            // 20-pixel line spacing clips the map to 580 rows.
            this.GraphicsDevice.ScissorRectangle = new Rectangle(0, 0, graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight - font.LineSpacing);   // can't draw over stats area

            this.keyStatImage = ImageFactory.CreateImage("entities/items/key1");
            this.armorStatImage = ImageFactory.CreateImage("armorStat");
            this.pulseShotStatImage = ImageFactory.CreateImage("entities/items/pulseAmmoBig1");
            this.grapeShotStatImage = ImageFactory.CreateImage("entities/items/grapeshotGun3");

			this.mapViewRasterizerState = new RasterizerState()
			{
				// we will use the scissor rectangle to limit drawing to the MapView area (keeps us from drawing onto the stats area)
				ScissorTestEnable = true
			};
		}

		/// <summary>
		/// Advances the game state -- check for user input.
		/// </summary>
        /// <param name="gameTime">Timing information.</param>
        public override void Update(GameTime gameTime)
        {
            this.ReadInputState();

            // check to see if user wants to pause
            if (IsPauseSignaled())
            {
                // Music is paused here and resumed in Shown only when this flag is set, so
                // returning from other screens does not restart it.
                MediaPlayer.Pause();
                this.paused = true;
                // Raises the event directly, so a subscriber must exist before the first pause.
                this.Paused(this, null);
            }

            this.SetOldInputState();
            // The game turn still runs on the frame pause is signalled. Exceptions are logged and
            // the frame continues, so a failing turn does not end the game.
            try
            {
                // run game until we need user input
                this.DunjaxGame.DoTurn();
            }
            catch (Exception ex)
            {
                File.AppendAllText("log.txt", DateTime.Now + ": " + ex);
            }
            this.CheckForLabelEntitiesCommand();
            base.Update(gameTime);
		}

		#region Event paused
        /// <summary>
        /// Event that is fired when this screen is paused.
        /// </summary>
        public event EventHandler Paused;
        #endregion

		/// <summary>
		/// Draws the game state.
		/// </summary>
        /// <param name="gameTime">Timing information.</param>
        public override void Draw(GameTime gameTime)
		{
			GraphicsDevice.Clear(Color.Black);

            // Draw can run before the game, map or player exists; in that case only the black
            // clear shows.
            if (this.DunjaxGame == null)
            {
                return;
            }

            IMap map = this.DunjaxGame.Map;

            if (map == null)
            {
                return;
            }

            IPlayer player = map.Player;
            if (player == null)
            {
                return;
            }

            // The rasterizer state turns on scissor testing so the map stays out of the stats
            // strip.
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, this.mapViewRasterizerState);
            {
                // clip drawing to the MapView area
                this.mapView.Draw(this.drawingArea);
            }
            spriteBatch.End();

            spriteBatch.Begin();
            {
                this.DrawStats();
            }
            spriteBatch.End();

            base.Draw(gameTime);
        }

		/// <summary>
		/// Checks for the command that tells the engine to display label entities on the map.
		/// </summary>
		protected void CheckForLabelEntitiesCommand()
		{
			// right control, right alt and the L key at the same time
			KeyboardState state = Keyboard.GetState();
			// Both holding right Ctrl and Alt: L turns entity labels on, semicolon turns them off.
			// Both are read from the live keyboard state, so they repeat on every held frame.
			if (state.IsKeyDown(Keys.RightControl) && state.IsKeyDown(Keys.RightAlt) && state.IsKeyDown(Keys.L))
			{
				this.mapView.LabelEntities = true;
			}
			if (state.IsKeyDown(Keys.RightControl) && state.IsKeyDown(Keys.RightAlt) && state.IsKeyDown(Keys.OemSemicolon))
			{
				this.mapView.LabelEntities = false;
			}
		}

		/// <summary>
		/// Draws the stats area.
		/// </summary>
        protected void DrawStats()
        {
            // The stats strip is one font line tall at the bottom of the back buffer.
            int top = this.graphics.PreferredBackBufferHeight - this.font.LineSpacing; // draw the stats in the region from top to the bottom of the screen (at this point)
            IPlayer player = this.DunjaxGame.Map.Player;
            int width = this.graphics.PreferredBackBufferWidth;

            // display key quantity
            int keyStatLeft = width / 4;
            // Icon centred on the text line: with 20-pixel spacing and a 10-pixel icon, it is
            // drawn at top+5.
            this.drawingArea.DrawImage(this.keyStatImage, keyStatLeft, top + this.font.LineSpacing / 2 - this.keyStatImage.Size.Height / 2); // vertically center image
            this.drawingArea.DrawText(player.KeysHeld.ToString(), keyStatLeft + this.keyStatImage.Size.Width + 1, top, Dunjax.Gui.Color.White);

            // display armor quantity
            int armorStatLeft = 0;
            this.drawingArea.DrawImage(this.armorStatImage, armorStatLeft, (top + this.font.LineSpacing / 2) - this.armorStatImage.Size.Height / 2); // vertically center image
            this.drawingArea.DrawText(player.ArmorLeft.ToString(), armorStatLeft + this.armorStatImage.Size.Width + 1, top, Dunjax.Gui.Color.White);

            // display ammo quantity
            int ammoStatLeft = width / 2;
            IAmmo ammo = player.AmmoInUse;
            // Any ammo other than Pulse shows the grapeshot icon.
            IImage statImage = ammo is Pulse ? this.pulseShotStatImage : this.grapeShotStatImage;
            this.drawingArea.DrawImage(statImage, ammoStatLeft, top + this.font.LineSpacing / 2 - statImage.Size.Height / 2); // vertically center image
            this.drawingArea.DrawText(ammo.Amount.ToString(), ammoStatLeft + statImage.Size.Width + 1, top, Dunjax.Gui.Color.White);

            // display help hint
            string helpHint = "Enter=help";
            this.spriteBatch.DrawString(this.font, helpHint, new Vector2(this.graphics.PreferredBackBufferWidth - (int) this.font.MeasureString(helpHint).X - 5, top), Color.DimGray);
        }

		/// <summary>
		/// Handler for NextLevelReady event.
		/// </summary>
        /// <param name="sender">The object that the event came from.</param>
        /// <param name="args">Event arguments.</param>
        [Handler]
		private void NextLevelReady(object sender, EventArgs args)
		{
			this.mapView.Map = this.DunjaxGame.Map;
			this.DunjaxGame.Map.Player.ReachedFinalRoomTrigger += ReachedFinalRoomTrigger;
		}

		/// <summary>
		/// Handler for the ReachedFinalRoomTrigger event.
		/// </summary>
        /// <param name="sender">The object that the event came from.</param>
        /// <param name="args">Event arguments.</param>
        [Handler]
		private void ReachedFinalRoomTrigger(object sender, EventArgs args)
		{
			// always change the musical track only once
			if (this.finalRoomTriggerReached)
			{
				// The song switches only once, even if the trigger fires again.
				return;
			}

            MediaPlayer.Stop();
            Song song = this.Game.Content.Load<Song>("songs/dunjax3");
            MediaPlayer.Play(song);

			this.finalRoomTriggerReached = true;
		}

		/// <summary>
		/// <see cref="Screen.Show">Parent</see>
		/// </summary>
		[HookOverride]
		protected override void Shown()
		{
			if (this.paused)
			{
				this.paused = false;
                MediaPlayer.Resume();
			}
		}
		#endregion
	}
}
