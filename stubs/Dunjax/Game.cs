// Part of the stand-in for the game's base library: a small game of two levels.
using System;
using Dunjax.Entities;
using Dunjax.Entities.Beings.Player;
using Dunjax.Entities.Beings.Player.Concrete;
using Dunjax.Images;
using Dunjax.Map;
using Dunjax.Map.Concrete;

namespace Dunjax.Game
{
	/// <summary>
	/// A game, from its first level to its last.
	/// </summary>
	public interface IGame
	{
		/// <summary>The current level's map.</summary>
		IMap Map { get; }
		/// <summary>Fired when the next level's map has replaced the last.</summary>
		event EventHandler NextLevelReady;

		/// <summary>
		/// Takes one turn of the game.
		/// </summary>
		void DoTurn();
	}

	/// <summary>
	/// Creates games.
	/// </summary>
	public static class GameFactory
	{
		/// <summary>
		/// Returns a new game, on its first level.
		/// </summary>
		public static IGame CreateGame()
		{
			return new Concrete.Game();
		}
	}
}

namespace Dunjax.Game.Concrete
{
	/// <summary>
	/// See <see cref="IGame"/>
	/// </summary>
	public class Game : IGame
	{
		/// <summary>The current level's map.</summary>
		private EntityMap map;

		/// <summary>See <see cref="IGame.NextLevelReady"/></summary>
		public event EventHandler NextLevelReady;

		/// <summary>
		/// Constructor: the first level holds the player, a key and the exit.
		/// </summary>
		public Game()
		{
			this.map = new EntityMap(new Player(0, 0),
				new Entity("key", ImageFactory.CreateImage("entities/items/key1"), 100, 8),
				new Entity("exit", ImageFactory.CreateImage("entities/exit"), 200, 0));
		}

		/// <summary>See <see cref="IGame.Map"/></summary>
		public IMap Map
		{
			get { return this.map; }
		}

		/// <summary>
		/// See <see cref="IGame.DoTurn"/>
		/// </summary>
		public void DoTurn()
		{
			Player player = this.map.Player;
			player.Act(PlayerFactory.UserInput);

			// act on what the player has reached
			foreach (Entity entity in this.map.Entities.ToArray())
			{
				if (entity == player || !player.Overlaps(entity))
				{
					continue;
				}
				switch (entity.Name)
				{
					case "key":
						player.KeysHeld++;
						this.map.Entities.Remove(entity);
						break;
					case "exit":
						// the second level holds the player and the final room's trigger
						this.map = new EntityMap(new Player(0, 0),
							new Entity("final room trigger", ImageFactory.CreateImage("entities/finalRoomTrigger"), 150, 0));
						if (this.NextLevelReady != null)
						{
							this.NextLevelReady(this, EventArgs.Empty);
						}
						return;
					case "final room trigger":
						player.OnReachedFinalRoomTrigger();
						break;
				}
			}
		}
	}
}
