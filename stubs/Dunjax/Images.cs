// Part of the stand-in for the game's base library: its images, loaded through the host's creator.
using System.IO;
using Dunjax.Geometry;
using Dunjax.Images.Concrete;

namespace Dunjax.Images
{
	/// <summary>
	/// An image that the game draws.
	/// </summary>
	public interface IImage
	{
		/// <summary>The size of the image.</summary>
		ISize Size { get; }
	}

	/// <summary>
	/// Creates images.
	/// </summary>
	public static class ImageFactory
	{
		/// <summary>
		/// Returns the image at the given path, which has no file extension.
		/// </summary>
		public static IImage CreateImage(string path)
		{
			return new Image(path);
		}
	}
}

namespace Dunjax.Images.Concrete
{
	/// <summary>
	/// An image of the host system.
	/// </summary>
	public interface ISystemImage
	{
		/// <summary>The size of the image.</summary>
		ISize Size { get; }
	}

	/// <summary>
	/// Creates the host system's images.
	/// </summary>
	public interface ISystemImageCreator
	{
		/// <summary>
		/// Loads the host system's image at the given path.
		/// </summary>
		ISystemImage CreateSystemImage(string imageFilePath);

		/// <summary>
		/// Returns whether an image file is at the given path.
		/// </summary>
		bool FileExists(string path);
	}

	/// <summary>
	/// See <see cref="IImage"/>
	/// </summary>
	public class Image : IImage
	{
		/// <summary>Creates the host system's images for all images.</summary>
		public static ISystemImageCreator systemImageCreator;

		/// <summary>The host system's image that this image shows.</summary>
		public ISystemImage SystemImage { get; private set; }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="path">Where the image file is, without its extension.</param>
		public Image(string path)
		{
			if (!systemImageCreator.FileExists(path))
			{
				throw new FileNotFoundException("Image file not found: " + path, path);
			}
			this.SystemImage = systemImageCreator.CreateSystemImage(path);
		}

		/// <summary>
		/// See <see cref="IImage.Size"/>
		/// </summary>
		public ISize Size
		{
			get { return this.SystemImage.Size; }
		}
	}
}
