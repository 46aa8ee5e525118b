// Part of the stand-in for the game's base library: the maps, and the view that draws one.
using System.Collections.Generic;
using Dunjax.Entities;
using Dunjax.Entities.Beings.Player;
using Dunjax.Entities.Beings.Player.Concrete;
using Dunjax.Geometry;
using Dunjax.Gui;
using Dunjax.Map.Concrete;

namespace Dunjax.Map
{
	/// <summary>
	/// A level's map, with the entities on it.
	/// </summary>
	public interface IMap
	{
		/// <summary>The player on this map.</summary>
		IPlayer Player { get; }
	}

	/// <summary>
	/// Draws the part of a map around its player.
	/// </summary>
	public interface IMapView
	{
		/// <summary>The size of the view.</summary>
		ISize Size { get; set; }
		/// <summary>The map shown.</summary>
		IMap Map { get; set; }
		/// <summary>Whether each entity's name is written beside it.</summary>
		bool LabelEntities { get; set; }

		/// <summary>
		/// Draws the view onto the drawing area.
		/// </summary>
		void Draw(IDrawingArea drawingArea);
	}

	/// <summary>
	/// Creates map views.
	/// </summary>
	public static class MapFactory
	{
		/// <summary>
		/// Returns a new map view.
		/// </summary>
		public static IMapView CreateMapView()
		{
			return new MapView();
		}
	}
}

namespace Dunjax.Map.Concrete
{
	/// <summary>
	/// See <see cref="IMap"/>
	/// </summary>
	public class EntityMap : IMap
	{
		/// <summary>The player, which is also among the entities.</summary>
		public Player Player { get; private set; }
		/// <summary>All that is on the map, the player last.</summary>
		public List<Entity> Entities { get; private set; }

		/// <summary>
		/// Constructor.
		/// </summary>
		public EntityMap(Player player, params Entity[] others)
		{
			this.Player = player;
			this.Entities = new List<Entity>(others) { player };
		}

		/// <summary>See <see cref="IMap.Player"/></summary>
		IPlayer IMap.Player
		{
			get { return this.Player; }
		}
	}

	/// <summary>
	/// See <see cref="IMapView"/>
	/// </summary>
	public class MapView : IMapView
	{
		/// <summary>See <see cref="IMapView.Size"/></summary>
		public ISize Size { get; set; }
		/// <summary>See <see cref="IMapView.Map"/></summary>
		public IMap Map { get; set; }
		/// <summary>See <see cref="IMapView.LabelEntities"/></summary>
		public bool LabelEntities { get; set; }

		/// <summary>
		/// See <see cref="IMapView.Draw"/>
		/// </summary>
		public void Draw(IDrawingArea drawingArea)
		{
			var map = (EntityMap) this.Map;

			// the map's place at the view's top-left, so that the player is at the view's centre
			int left = map.Player.X + map.Player.Image.Size.Width / 2 - this.Size.Width / 2;
			int top = map.Player.Y + map.Player.Image.Size.Height / 2 - this.Size.Height / 2;
			foreach (Entity entity in map.Entities)
			{
				drawingArea.DrawImage(entity.Image, entity.X - left, entity.Y - top);
				if (this.LabelEntities)
				{
					drawingArea.DrawText(entity.Name, entity.X - left + entity.Image.Size.Width + 2, entity.Y - top, Color.White);
				}
			}
		}
	}
}
