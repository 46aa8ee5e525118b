using Dunjax.Attributes;
using Dunjax.Geometry;
using Dunjax.Images.Concrete;
using Microsoft.Xna.Framework.Graphics;

namespace DunjaxXNA
{
	/// <summary>
	/// Provides access to an actual system (XNA) image.
	/// </summary>
    internal class ImageTexture : ISystemImage
	{
        /// <summary>The XNA Texture encapsulated by this class.</summary>
		public Texture2D Texture { get; set; }

		/// <summary>
		/// See <see cref="ISystemImage.Size"/>
		/// </summary>
		[Implementation]
		public ISize Size
		{
			// Width and height are cast to short, matching ISize.
			get { return GeometryFactory.CreateSize((short) Texture.Width, (short) Texture.Height); }
		}
	}
}
