using Dunjax.Attributes;
using DunjaxXNA.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Nuclex.Input;

namespace DunjaxXNA
{
	/// <summary>
	/// The XNA game: loads the content, and joins the action and pause screens.
	/// </summary>
	public class XnaGame : Game
	{
		/// <summary>Sets up the back buffer.</summary>
		private readonly GraphicsDeviceManager graphics;

		/// <summary>
		/// Constructor.
		/// </summary>
		[Constructor]
		public XnaGame()
		{
			this.graphics = new GraphicsDeviceManager(this) { PreferredBackBufferWidth = 800, PreferredBackBufferHeight = 600 };
			this.Content.RootDirectory = "Content";
		}

		/// <summary>
		/// Creates the screens, after the image and input glue that they use.
		/// </summary>
		protected override void LoadContent()
		{
			var spriteBatch = new SpriteBatch(this.GraphicsDevice);
			var font = this.Content.Load<SpriteFont>("font");
			var input = new InputManager();
			new ImageTextureCreator(this.Content);
			new UserInput(new GamePad(input));

			var actionScreen = new ActionScreen(this, this.graphics, spriteBatch, font, input);
			var pauseScreen = new PauseScreen(this, this.graphics, spriteBatch, font, input);
			this.Components.Add(actionScreen);
			this.Components.Add(pauseScreen);
			actionScreen.Paused += (sender, args) => { actionScreen.Hide(); pauseScreen.Show(); };
			pauseScreen.Exited += (sender, args) => { pauseScreen.Hide(); actionScreen.Show(); };
			pauseScreen.Hide();

			MediaPlayer.IsRepeating = true;
			MediaPlayer.Play(this.Content.Load<Song>("songs/dunjax1"));
		}
	}
}
