// Stand-in for the rest of XInputDotNetPure and its native XInput bridge: a pad is connected
// while the engine's host has plugged one into that slot.
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace XInputDotNetPure
{
	public enum PlayerIndex { One, Two, Three, Four }

	public struct GamePadState
	{
		[StructLayout(LayoutKind.Sequential)]
		public struct RawState
		{
			public uint dwPacketNumber;
			public GamePad Gamepad;

			[StructLayout(LayoutKind.Sequential)]
			public struct GamePad
			{
				public ushort wButtons;
				public byte bLeftTrigger;
				public byte bRightTrigger;
				public short sThumbLX;
				public short sThumbLY;
				public short sThumbRX;
				public short sThumbRY;
			}
		}

		readonly bool isConnected;

		/// <summary>
		/// The raw state is ignored, so a pad reports only whether it is connected;
		/// XInputDotNetPure builds the buttons, sticks and triggers from it.
		/// </summary>
		public GamePadState(bool isConnected, RawState rawState)
		{
			this.isConnected = isConnected;
		}

		public bool IsConnected { get { return isConnected; } }
	}

	/// <summary>The native bridge, as a device stand-in.</summary>
	public static class Imports
	{
		const uint ErrorDeviceNotConnected = 1167;
		static uint packet;

		public static readonly float[] LeftMotor = new float[4];
		public static readonly float[] RightMotor = new float[4];

		static bool Plugged(uint index) { return index < Host.Pads.Length && !string.IsNullOrEmpty(Host.Pads[index]); }

		public static uint XInputGamePadGetState(uint playerIndex, IntPtr state)
		{
			GamePadState.RawState raw = new GamePadState.RawState();
			bool plugged = Plugged(playerIndex);
			if (plugged) raw.dwPacketNumber = ++packet;
			Marshal.StructureToPtr(raw, state, false);
			return plugged ? 0u : ErrorDeviceNotConnected;
		}

		public static void XInputGamePadSetState(uint playerIndex, float leftMotor, float rightMotor)
		{
			if (!Plugged(playerIndex)) return;
			LeftMotor[playerIndex] = leftMotor;
			RightMotor[playerIndex] = rightMotor;
		}
	}
}
