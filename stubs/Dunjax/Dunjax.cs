// Stand-in for the game's base library (the Dunjax.* namespaces), which is not part of this
// repository: the types and members that the XNA front end uses, and a small game behind them.
using System;

namespace Dunjax
{
	/// <summary>
	/// The commands that the user gives the player.
	/// </summary>
	public enum Command
	{
		MoveLeft,
		MoveRight,
		MoveUp,
		MoveDown,
		Swing,
		SwitchGun,
		Fire,
		Jump
	}

	/// <summary>
	/// Tells the game which commands the user signals.
	/// </summary>
	public interface IUserInput
	{
		/// <summary>
		/// Returns whether the user signals the given command.
		/// </summary>
		bool IsSignaled(Command command);
	}

	/// <summary>
	/// Tells which commands the user signals on a gamepad.
	/// </summary>
	public interface IGamePad
	{
		/// <summary>
		/// Returns whether the gamepad signals the given command.
		/// </summary>
		bool IsSignaled(Command command);
	}
}

namespace Dunjax.Attributes
{
	/// <summary>Marks a constructor.</summary>
	public class ConstructorAttribute : Attribute {}

	/// <summary>Marks a member that implements an interface's member.</summary>
	public class ImplementationAttribute : Attribute {}

	/// <summary>Marks an event handler.</summary>
	public class HandlerAttribute : Attribute {}

	/// <summary>Marks an override of a hook method.</summary>
	public class HookOverrideAttribute : Attribute {}
}

namespace Dunjax.Geometry
{
	/// <summary>
	/// A width and a height, in pixels.
	/// </summary>
	public interface ISize
	{
		/// <summary>The width.</summary>
		short Width { get; }
		/// <summary>The height.</summary>
		short Height { get; }
	}

	/// <summary>
	/// Creates geometry objects.
	/// </summary>
	public static class GeometryFactory
	{
		/// <summary>
		/// Returns a size of the given width and height.
		/// </summary>
		public static ISize CreateSize(short width, short height)
		{
			return new Size { Width = width, Height = height };
		}

		/// <summary>
		/// See <see cref="ISize"/>
		/// </summary>
		private class Size : ISize
		{
			public short Width { get; set; }
			public short Height { get; set; }
		}
	}
}

namespace Dunjax.Gui
{
	using Dunjax.Images;

	/// <summary>
	/// A colour to draw text in.
	/// </summary>
	public struct Color
	{
		/// <summary>The red, green and blue parts.</summary>
		public byte R, G, B;

		/// <summary>White.</summary>
		public static readonly Color White = new Color { R = 255, G = 255, B = 255 };
	}

	/// <summary>
	/// Where the game draws its images and text.
	/// </summary>
	public interface IDrawingArea
	{
		/// <summary>
		/// Draws the image with its top-left corner at the given place.
		/// </summary>
		void DrawImage(IImage image, int x, int y);

		/// <summary>
		/// Draws the text in the given colour, with its top-left corner at the given place.
		/// </summary>
		void DrawText(string text, int x, int y, Color color);
	}
}
