using System.IO;
using Dunjax.Attributes;
using Dunjax.Images.Concrete;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DunjaxXNA
{
	/// <summary>
	/// Wraps calls to the host so that we can create system images and determine if files exist on disk.
	/// </summary>
	internal class ImageTextureCreator : ISystemImageCreator
	{
        /// <summary>Our connection to the Game.</summary>
        private readonly ContentManager content;

		/// <summary>
		/// Constructor.
		/// </summary>
        /// <param name="content">Our connection to the Game.</param>
		[Constructor]
		public ImageTextureCreator(ContentManager content)
		{
			this.content = content;
			// Registers itself globally, so the most recently built creator serves all Image
			// loads.
			Image.systemImageCreator = this;
		}

		/// <summary>
		/// See <see cref="ISystemImageCreator.CreateSystemImage"/>
		/// </summary>
		[Implementation]
		public ISystemImage CreateSystemImage(string imageFilePath)
		{
			return new ImageTexture { Texture = this.content.Load<Texture2D>(imageFilePath) };
		}

		/// <summary>
		/// See <see cref="ISystemImageCreator.FileExists"/>
		/// </summary>
		[Implementation]
		public bool FileExists(string path)
		{
			// Checks for the compiled content file the ContentManager would load, using the same
			// extensionless path.
			return File.Exists(content.RootDirectory + "/" + path + ".xnb");
		}
	}
}
