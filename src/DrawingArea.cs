using Dunjax.Attributes;
using Dunjax.Gui;
using Dunjax.Images;
using Dunjax.Images.Concrete;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DunjaxXNA
{
	/// <summary>
	/// Draws the base library's images and text through an XNA sprite batch.
	/// </summary>
	internal class DrawingArea : IDrawingArea
	{
		/// <summary>Draws the images and text; begun by the screen.</summary>
		private readonly SpriteBatch spriteBatch;
		/// <summary>The font of the text.</summary>
		private readonly SpriteFont font;

		/// <summary>
		/// Constructor.
		/// </summary>
		[Constructor]
		public DrawingArea(SpriteBatch spriteBatch, SpriteFont font)
		{
			this.spriteBatch = spriteBatch;
			this.font = font;
		}

		/// <summary>
		/// See <see cref="IDrawingArea.DrawImage"/>
		/// </summary>
		[Implementation]
		public void DrawImage(IImage image, int x, int y)
		{
			var texture = ((ImageTexture) ((Image) image).SystemImage).Texture;
			this.spriteBatch.Draw(texture, new Vector2(x, y), Microsoft.Xna.Framework.Color.White);
		}

		/// <summary>
		/// See <see cref="IDrawingArea.DrawText"/>
		/// </summary>
		[Implementation]
		public void DrawText(string text, int x, int y, Dunjax.Gui.Color color)
		{
			this.spriteBatch.DrawString(this.font, text, new Vector2(x, y), new Microsoft.Xna.Framework.Color(color.R, color.G, color.B));
		}
	}
}
