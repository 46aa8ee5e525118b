using System;
using Dunjax.Attributes;
using Microsoft.Xna.Framework.Input;
using Nuclex.Input;
using Nuclex.Input.Devices;

namespace DunjaxXNA
{
	/// <summary>
	/// To translate Dunjax base library commands to XNA gamepad buttons.
	/// </summary>
    internal class GamePad : Dunjax.IGamePad
	{
        /// <summary>The commands that the user wants.</summary>
		public static int JumpButton = 2, FireButton = 3, SwingButton = 0, SwitchGunsButton = 1;

        /// <summary>Used to query the state of the gamepad.</summary>
		private readonly InputManager input;

		/// <summary>
		/// Constructor.
		/// </summary>
        /// <param name="input">Used to query the state of the gamepad.</param>
		[Constructor]
		public GamePad(InputManager input)
		{
			this.input = input;
		}

		/// <summary>
		/// Provides access to the gamepad state.
		/// </summary>
		private GamePadState GamePadState
		{
			// Reads the pad at ExtendedPlayerIndex.Five, not the XNA player indices.
			get { return this.input.GetGamePad(ExtendedPlayerIndex.Five).GetState(); }
		}

		/// <summary>
		/// Provides access to the extended gamepad state.
		/// </summary>
		private ExtendedGamePadState ExtendedGamePadState
		{
			get { return this.input.GetGamePad(ExtendedPlayerIndex.Five).GetExtendedState(); }
		}

		/// <summary>
		/// See <see cref="Dunjax.IGamePad.IsSignaled"/>
		/// </summary>
		public bool IsSignaled(Dunjax.Command command)
		{
			GamePadState state = GamePadState;
			ExtendedGamePadState extendedState = ExtendedGamePadState;
			switch (command)
			{
				case Dunjax.Command.MoveLeft:
					// Movement stays fixed to D-pad and left stick; only the four action buttons
					// are remappable.
					return state.IsButtonDown(Buttons.DPadLeft) || state.IsButtonDown(Buttons.LeftThumbstickLeft);
				case Dunjax.Command.MoveRight:
					return state.IsButtonDown(Buttons.DPadRight) || state.IsButtonDown(Buttons.LeftThumbstickRight);
				case Dunjax.Command.MoveUp:
					return state.IsButtonDown(Buttons.DPadUp) || state.IsButtonDown(Buttons.LeftThumbstickUp);
				case Dunjax.Command.MoveDown:
					return state.IsButtonDown(Buttons.DPadDown) || state.IsButtonDown(Buttons.LeftThumbstickDown);
				case Dunjax.Command.Swing:
					return extendedState.IsButtonDown(SwingButton);
				case Dunjax.Command.SwitchGun:
					return extendedState.IsButtonDown(SwitchGunsButton);
				case Dunjax.Command.Fire:
					return extendedState.IsButtonDown(FireButton);
				case Dunjax.Command.Jump:
					return extendedState.IsButtonDown(JumpButton);
				default:
					// Any command outside the eight handled here throws.
					throw new Exception("Invalid command.");
			}
		}
	}
}
