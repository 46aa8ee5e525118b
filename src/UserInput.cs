using Dunjax.Attributes;
using Dunjax.Entities.Beings.Player;
using Microsoft.Xna.Framework.Input;

namespace DunjaxXNA
{
	/// <summary>
	/// <see cref="Dunjax.IUserInput">Parent</see>
	/// </summary>
    public class UserInput : Dunjax.IUserInput
	{
        // The keyboard keys that map to the commands.
		private static readonly Keys[] commandKeys = new[] { Keys.Left, Keys.Right, Keys.Up, Keys.Down, Keys.D, Keys.Space, Keys.X, Keys.C };
		/// <summary>The key on the keyboard that corresponds to the Jump command.</summary>
        public static Keys JumpKey { get { return commandKeys[(int)Dunjax.Command.Jump]; } set { commandKeys[(int)Dunjax.Command.Jump] = value; } }
		/// <summary>The key on the keyboard that corresponds to the Fire command.</summary>
        public static Keys FireKey { get { return commandKeys[(int)Dunjax.Command.Fire]; } set { commandKeys[(int)Dunjax.Command.Fire] = value; } }
		/// <summary>The key on the keyboard that corresponds to the Swing weapon command.</summary>
        public static Keys SwingKey { get { return commandKeys[(int)Dunjax.Command.Swing]; } set { commandKeys[(int)Dunjax.Command.Swing] = value; } }
		/// <summary>The key on the keyboard that corresponds to the Switch guns command.</summary>
        public static Keys SwitchGunsKey { get { return commandKeys[(int)Dunjax.Command.SwitchGun]; } set { commandKeys[(int)Dunjax.Command.SwitchGun] = value; } }
		// The gamepad used with XNA.
		private readonly Dunjax.IGamePad gamePad;

		/// <summary>
		/// Constructor.
		/// </summary>
        /// <param name="gamePad">The gamepad used with XNA.</param>
		[Constructor]
		public UserInput(Dunjax.IGamePad gamePad)
		{
			this.gamePad = gamePad;
			// Registers itself as the player's input source once constructed.
			PlayerFactory.UserInput = this;
		}

		/// <summary>
		/// See <see cref="Dunjax.IUserInput.IsSignaled"/>
		/// </summary>
		[Implementation]
		public bool IsSignaled(Dunjax.Command command)
		{
			// we're signalling for this command if the user pressed keys/buttons for it
			return Keyboard.GetState().IsKeyDown(UserInput.commandKeys[(int)command]) || this.gamePad.IsSignaled(command);
		}
	}
}
