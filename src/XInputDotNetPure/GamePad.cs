using System;
using System.Runtime.InteropServices;

namespace XInputDotNetPure
{
	/// <summary>
	/// Class to query the state of a gamepad.
	/// </summary>
	public class GamePad
	{
		/// <summary>
		/// Gets the state of the gamepad for the specified player.
		/// </summary>
		/// <param name="playerIndex">Player index.</param>
		/// <returns>Gamepad state.</returns>
		public static GamePadState GetState(PlayerIndex playerIndex)
		{
			// The buffer is sized for RawState and freed once the struct is copied out, so nothing
			// stays allocated between calls.
			IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(GamePadState.RawState)));
			uint result = Imports.XInputGamePadGetState((uint)playerIndex, ptr);
			GamePadState.RawState rawState = (GamePadState.RawState)Marshal.PtrToStructure(ptr, typeof(GamePadState.RawState));
			Marshal.FreeHGlobal(ptr);
			// The pad counts as connected only when the native call returns zero.
			return new GamePadState(
					result == 0u,
					rawState
				);
		}

		/// <summary>
		/// Sets the vibration of the gamepad for the specified player.
		/// </summary>
		/// <param name="playerIndex">Player index.</param>
		/// <param name="leftMotor">Left motor value [0.0, 1.0]</param>
		/// <param name="rightMotor">Right motor value [0.0, 1.0]</param>
		public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
		{
			Imports.XInputGamePadSetState((uint)playerIndex, leftMotor, rightMotor);
		}
	}
}
