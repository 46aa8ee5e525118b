// Part of the stand-in for the game's base library: the entities on a map, and the player.
using System;
using Dunjax.Entities.Beings.Player.Concrete.Ammo;
using Dunjax.Images;

namespace Dunjax.Entities
{
	/// <summary>
	/// Something on a map, at a place in pixels.
	/// </summary>
	public class Entity
	{
		/// <summary>What the entity is called.</summary>
		public string Name { get; private set; }
		/// <summary>How the entity looks.</summary>
		public IImage Image { get; protected set; }
		/// <summary>The left of the entity.</summary>
		public int X { get; set; }
		/// <summary>The top of the entity.</summary>
		public int Y { get; set; }

		/// <summary>
		/// Constructor.
		/// </summary>
		public Entity(string name, IImage image, int x, int y)
		{
			this.Name = name;
			this.Image = image;
			this.X = x;
			this.Y = y;
		}

		/// <summary>
		/// Returns whether this entity's image overlaps the other's.
		/// </summary>
		public bool Overlaps(Entity other)
		{
			return this.X < other.X + other.Image.Size.Width && other.X < this.X + this.Image.Size.Width
				&& this.Y < other.Y + other.Image.Size.Height && other.Y < this.Y + this.Image.Size.Height;
		}
	}
}

namespace Dunjax.Entities.Beings.Player
{
	/// <summary>
	/// Ammo that the player fires.
	/// </summary>
	public interface IAmmo
	{
		/// <summary>How many shots are left.</summary>
		int Amount { get; set; }
	}

	/// <summary>
	/// The being that the user controls.
	/// </summary>
	public interface IPlayer
	{
		/// <summary>How many keys the player holds.</summary>
		int KeysHeld { get; }
		/// <summary>How much armor the player has left.</summary>
		int ArmorLeft { get; }
		/// <summary>The ammo of the gun in use.</summary>
		IAmmo AmmoInUse { get; }
		/// <summary>Fired on each turn that the player stands on the final room's trigger.</summary>
		event EventHandler ReachedFinalRoomTrigger;
	}

	/// <summary>
	/// Holds what players are made with.
	/// </summary>
	public static class PlayerFactory
	{
		/// <summary>Where the player's commands come from.</summary>
		public static IUserInput UserInput { get; set; }
	}
}

namespace Dunjax.Entities.Beings.Player.Concrete
{
	/// <summary>
	/// See <see cref="IPlayer"/>
	/// </summary>
	public class Player : Entity, IPlayer
	{
		/// <summary>How many turns a jump or swing shows.</summary>
		private const int poseTurns = 15;
		/// <summary>How the player looks when standing, jumping and swinging.</summary>
		private readonly IImage plainImage, jumpImage, swingImage;
		/// <summary>The ammo of the two guns.</summary>
		private readonly IAmmo pulse = new Pulse { Amount = 20 }, grapeshot = new Grapeshot { Amount = 10 };
		/// <summary>How many more turns the jump or swing image shows.</summary>
		private int poseTurnsLeft;
		/// <summary>Whether Fire and SwitchGun were signaled on the last turn.</summary>
		private bool fireWasSignaled, switchGunWasSignaled;

		/// <summary>See <see cref="IPlayer.KeysHeld"/></summary>
		public int KeysHeld { get; set; }
		/// <summary>See <see cref="IPlayer.ArmorLeft"/></summary>
		public int ArmorLeft { get { return 100; } }
		/// <summary>See <see cref="IPlayer.AmmoInUse"/></summary>
		public IAmmo AmmoInUse { get; private set; }
		/// <summary>See <see cref="IPlayer.ReachedFinalRoomTrigger"/></summary>
		public event EventHandler ReachedFinalRoomTrigger;

		/// <summary>
		/// Constructor.
		/// </summary>
		public Player(int x, int y) : base("player", ImageFactory.CreateImage("entities/player/player"), x, y)
		{
			this.plainImage = this.Image;
			this.jumpImage = ImageFactory.CreateImage("entities/player/playerJump");
			this.swingImage = ImageFactory.CreateImage("entities/player/playerSwing");
			this.AmmoInUse = this.pulse;
		}

		/// <summary>
		/// Carries out the commands that the user signals this turn.
		/// </summary>
		public void Act(IUserInput input)
		{
			this.X += (input.IsSignaled(Command.MoveRight) ? 2 : 0) - (input.IsSignaled(Command.MoveLeft) ? 2 : 0);
			this.Y += (input.IsSignaled(Command.MoveDown) ? 2 : 0) - (input.IsSignaled(Command.MoveUp) ? 2 : 0);

			// fire and switch guns once a press
			bool fire = input.IsSignaled(Command.Fire), switchGun = input.IsSignaled(Command.SwitchGun);
			if (fire && !this.fireWasSignaled && this.AmmoInUse.Amount > 0)
			{
				this.AmmoInUse.Amount--;
			}
			if (switchGun && !this.switchGunWasSignaled)
			{
				this.AmmoInUse = this.AmmoInUse == this.pulse ? this.grapeshot : this.pulse;
			}
			this.fireWasSignaled = fire;
			this.switchGunWasSignaled = switchGun;

			IImage pose = input.IsSignaled(Command.Jump) ? this.jumpImage : input.IsSignaled(Command.Swing) ? this.swingImage : null;
			if (pose != null)
			{
				this.Image = pose;
				this.poseTurnsLeft = poseTurns;
			}
			else if (this.poseTurnsLeft > 0 && --this.poseTurnsLeft == 0)
			{
				this.Image = this.plainImage;
			}
		}

		/// <summary>
		/// Fires ReachedFinalRoomTrigger.
		/// </summary>
		public void OnReachedFinalRoomTrigger()
		{
			if (this.ReachedFinalRoomTrigger != null)
			{
				this.ReachedFinalRoomTrigger(this, EventArgs.Empty);
			}
		}
	}
}

namespace Dunjax.Entities.Beings.Player.Concrete.Ammo
{
	/// <summary>Pulse gun ammo.</summary>
	public class Pulse : IAmmo
	{
		/// <summary>See <see cref="IAmmo.Amount"/></summary>
		public int Amount { get; set; }
	}

	/// <summary>Grapeshot gun ammo.</summary>
	public class Grapeshot : IAmmo
	{
		/// <summary>See <see cref="IAmmo.Amount"/></summary>
		public int Amount { get; set; }
	}
}
