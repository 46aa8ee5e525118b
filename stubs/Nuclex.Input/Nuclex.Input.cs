// Stand-in for the Nuclex.Input library, which no package registry serves: the members that the
// game calls, reading MonoGame's gamepad and joystick state.
using Microsoft.Xna.Framework.Input;
using Nuclex.Input.Devices;

namespace Nuclex.Input
{
	/// <summary>
	/// The players whose devices can be queried; Five is the first game controller.
	/// </summary>
	public enum ExtendedPlayerIndex
	{
		Five
	}

	/// <summary>
	/// Gives access to the input devices.
	/// </summary>
	public class InputManager
	{
		/// <summary>
		/// Returns the gamepad of the given player.
		/// </summary>
		public IGamePad GetGamePad(ExtendedPlayerIndex playerIndex)
		{
			return new JoystickGamePad((int) playerIndex);
		}
	}

	/// <summary>
	/// The state of a gamepad's numbered buttons.
	/// </summary>
	public struct ExtendedGamePadState
	{
		/// <summary>The joystick state of the gamepad.</summary>
		private readonly JoystickState state;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ExtendedGamePadState(JoystickState state)
		{
			this.state = state;
		}

		/// <summary>
		/// Returns whether the button of the given zero-based number is down.
		/// </summary>
		public bool IsButtonDown(int button)
		{
			return button < this.state.Buttons.Length && this.state.Buttons[button] == ButtonState.Pressed;
		}
	}
}

namespace Nuclex.Input.Devices
{
	/// <summary>
	/// A gamepad.
	/// </summary>
	public interface IGamePad
	{
		/// <summary>Returns the state of the gamepad's named buttons and sticks.</summary>
		GamePadState GetState();
		/// <summary>Returns the state of the gamepad's numbered buttons.</summary>
		ExtendedGamePadState GetExtendedState();
	}

	/// <summary>
	/// A gamepad read through MonoGame's GamePad and Joystick.
	/// </summary>
	internal class JoystickGamePad : IGamePad
	{
		/// <summary>The index of the device.</summary>
		private readonly int index;

		/// <summary>
		/// Constructor.
		/// </summary>
		public JoystickGamePad(int index)
		{
			this.index = index;
		}

		public GamePadState GetState()
		{
			return GamePad.GetState(this.index);
		}

		public ExtendedGamePadState GetExtendedState()
		{
			return new ExtendedGamePadState(Joystick.GetState(this.index));
		}
	}
}
