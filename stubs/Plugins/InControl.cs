// Stand-in for the InControl input library: the actions, bindings, devices and profiles that the
// game's scripts call. A key binding is pressed while the engine's keyboard holds its key; a
// control binding while the active device's control is pressed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
	[Serializable]
	public enum Key
	{
		None, Shift, Alt, Command, Control,
		LeftShift, LeftAlt, LeftCommand, LeftControl, RightShift, RightAlt, RightCommand, RightControl,
		Escape, F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Key0, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Backquote, Minus, Equals, Backspace, Tab, LeftBracket, RightBracket, Backslash, Semicolon, Quote,
		Return, Comma, Period, Slash, Space, Insert, Delete, Home, End, PageUp, PageDown,
		LeftArrow, RightArrow, UpArrow, DownArrow,
		Pad0, Pad1, Pad2, Pad3, Pad4, Pad5, Pad6, Pad7, Pad8, Pad9,
		Numlock, PadDivide, PadMultiply, PadMinus, PadPlus, PadEnter, PadPeriod, Clear, PadEquals
	}

	public enum InputControlType
	{
		None,
		LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight, LeftStickX, LeftStickY,
		RightStickUp, RightStickDown, RightStickLeft, RightStickRight,
		DPadUp, DPadDown, DPadLeft, DPadRight,
		LeftTrigger, RightTrigger, LeftBumper, RightBumper,
		Action1, Action2, Action3, Action4,
		Start, Command
	}

	public enum BindingSourceRejectionType { None, DuplicateBindingOnAction, DuplicateBindingOnActionSet }

	public class InputControl
	{
		internal float value, previous;
		public float Value { get { return value; } }
		public bool IsPressed { get { return value > 0.5f; } }
		public bool WasPressed { get { return value > 0.5f && previous <= 0.5f; } }
	}

	public abstract class InputControlSource
	{
		public abstract float GetValue();
	}

	sealed class KeyCodeSource : InputControlSource
	{
		readonly KeyCode[] keys;
		public KeyCodeSource(KeyCode[] keys) { this.keys = keys; }
		public override float GetValue()
		{
			foreach (KeyCode k in keys)
				if (UnityEngine.Input.GetKey(k)) return 1f;
			return 0f;
		}
	}

	public class InputControlMapping
	{
		public string Handle;
		public InputControlType Target;
		public InputControlSource Source;
	}

	public class CustomInputDeviceProfile
	{
		public string Name;
		public string Meta;
		public InputControlMapping[] ButtonMappings = new InputControlMapping[0];
		public InputControlMapping[] AnalogMappings = new InputControlMapping[0];

		protected static InputControlSource KeyCodeButton(params KeyCode[] keyCodeList)
		{
			return new KeyCodeSource(keyCodeList);
		}
	}

	public class InputDevice
	{
		public string Name { get; private set; }
		readonly Dictionary<InputControlType, InputControl> controls = new Dictionary<InputControlType, InputControl>();
		readonly Dictionary<InputControlType, float> setValues = new Dictionary<InputControlType, float>();
		readonly CustomInputDeviceProfile profile;

		/// <summary>Motor levels of the last Vibrate call.</summary>
		public float LeftMotor { get; private set; }
		public float RightMotor { get; private set; }

		/// <summary>A gamepad stand-in whose controls the host sets.</summary>
		public InputDevice(string name) { Name = name; }

		/// <summary>A device whose mapped controls are pressed while one of their keys is down.</summary>
		public InputDevice(CustomInputDeviceProfile profile)
		{
			this.profile = profile;
			Name = profile.Name;
		}

		public void SetControl(InputControlType type, float value) { setValues[type] = value; }

		public InputControl GetControl(InputControlType type)
		{
			InputControl c;
			if (!controls.TryGetValue(type, out c)) controls[type] = c = new InputControl();
			return c;
		}

		public InputControl LeftBumper { get { return GetControl(InputControlType.LeftBumper); } }
		public InputControl RightBumper { get { return GetControl(InputControlType.RightBumper); } }
		public InputControl LeftTrigger { get { return GetControl(InputControlType.LeftTrigger); } }
		public InputControl RightTrigger { get { return GetControl(InputControlType.RightTrigger); } }
		public InputControl Action1 { get { return GetControl(InputControlType.Action1); } }
		public InputControl Action2 { get { return GetControl(InputControlType.Action2); } }
		public InputControl Action3 { get { return GetControl(InputControlType.Action3); } }
		public InputControl Action4 { get { return GetControl(InputControlType.Action4); } }
		public InputControl Command { get { return GetControl(InputControlType.Command); } }

		public float LeftStickX
		{
			get { return GetControl(InputControlType.LeftStickX).Value + GetControl(InputControlType.LeftStickRight).Value - GetControl(InputControlType.LeftStickLeft).Value; }
		}
		public float LeftStickY
		{
			get { return GetControl(InputControlType.LeftStickY).Value + GetControl(InputControlType.LeftStickUp).Value - GetControl(InputControlType.LeftStickDown).Value; }
		}

		public virtual void Vibrate(float leftMotor, float rightMotor)
		{
			LeftMotor = leftMotor;
			RightMotor = rightMotor;
		}

		/// <summary>Reads the controls for a new frame; true when one of them was pressed.</summary>
		internal bool Update()
		{
			Dictionary<InputControlType, float> now = new Dictionary<InputControlType, float>(setValues);
			if (profile != null)
			{
				foreach (InputControlMapping[] list in new[] { profile.ButtonMappings, profile.AnalogMappings })
					foreach (InputControlMapping m in list)
					{
						float v = m.Source.GetValue();
						float old;
						now[m.Target] = now.TryGetValue(m.Target, out old) ? Math.Max(old, v) : v;
					}
			}
			bool used = false;
			foreach (InputControlType t in now.Keys) GetControl(t);
			foreach (KeyValuePair<InputControlType, InputControl> c in controls)
			{
				float v;
				c.Value.previous = c.Value.value;
				c.Value.value = now.TryGetValue(c.Key, out v) ? v : 0f;
				if (c.Value.WasPressed) used = true;
			}
			return used;
		}
	}

	sealed class NullInputDevice : InputDevice
	{
		public NullInputDevice() : base("None") { }
		public override void Vibrate(float leftMotor, float rightMotor) { }
	}

	public static class InputManager
	{
		static readonly List<InputDevice> devices = new List<InputDevice>();
		static readonly InputDevice none = new NullInputDevice();
		static InputDevice lastUsed;
		internal static readonly List<WeakReference<PlayerActionSet>> sets = new List<WeakReference<PlayerActionSet>>();

		static InputManager() { Host.FrameStarted += Update; }

		internal static void Hook() { }

		/// <summary>The device last used, else the first attached, else a device named "None".</summary>
		public static InputDevice ActiveDevice
		{
			get { return lastUsed ?? (devices.Count > 0 ? devices[0] : none); }
		}

		/// <summary>A device of the same name replaces the one attached before.</summary>
		public static void AttachDevice(InputDevice device)
		{
			devices.RemoveAll(d => d.Name == device.Name);
			if (lastUsed != null && lastUsed.Name == device.Name) lastUsed = null;
			devices.Add(device);
		}

		public static void DetachDevice(InputDevice device)
		{
			devices.Remove(device);
			if (lastUsed == device) lastUsed = null;
		}

		static void Update()
		{
			foreach (InputDevice d in devices)
				if (d.Update()) lastUsed = d;
			sets.RemoveAll(w => { PlayerActionSet s; return !w.TryGetTarget(out s); });
			foreach (WeakReference<PlayerActionSet> w in sets)
			{
				PlayerActionSet s;
				if (w.TryGetTarget(out s)) s.Update();
			}
		}
	}

	public abstract class BindingSource
	{
		public abstract float GetValue(InputDevice device);

		public static bool operator ==(BindingSource a, BindingSource b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
			return a.Equals(b);
		}
		public static bool operator !=(BindingSource a, BindingSource b) { return !(a == b); }
	}

	public class KeyBindingSource : BindingSource
	{
		public Key Control { get; private set; }
		public KeyBindingSource(Key key) { Control = key; }

		public override float GetValue(InputDevice device)
		{
			foreach (KeyCode k in KeyCodes(Control))
				if (UnityEngine.Input.GetKey(k)) return 1f;
			return 0f;
		}

		public override bool Equals(object o) { KeyBindingSource k = o as KeyBindingSource; return k != null && k.Control == Control; }
		public override int GetHashCode() { return Control.GetHashCode(); }

		static readonly Dictionary<Key, KeyCode[]> special = new Dictionary<Key, KeyCode[]> {
			{ Key.Shift, new[] { KeyCode.LeftShift, KeyCode.RightShift } },
			{ Key.Alt, new[] { KeyCode.LeftAlt, KeyCode.RightAlt } },
			{ Key.Command, new[] { KeyCode.LeftCommand, KeyCode.RightCommand } },
			{ Key.Control, new[] { KeyCode.LeftControl, KeyCode.RightControl } },
			{ Key.Backquote, new[] { KeyCode.BackQuote } },
			{ Key.PadDivide, new[] { KeyCode.KeypadDivide } },
			{ Key.PadMultiply, new[] { KeyCode.KeypadMultiply } },
			{ Key.PadMinus, new[] { KeyCode.KeypadMinus } },
			{ Key.PadPlus, new[] { KeyCode.KeypadPlus } },
			{ Key.PadEnter, new[] { KeyCode.KeypadEnter } },
			{ Key.PadPeriod, new[] { KeyCode.KeypadPeriod } },
			{ Key.PadEquals, new[] { KeyCode.KeypadEquals } },
		};

		/// <summary>The engine's key codes for an InControl key.</summary>
		public static KeyCode[] KeyCodes(Key key)
		{
			KeyCode[] codes;
			if (special.TryGetValue(key, out codes)) return codes;
			string name = key.ToString();
			if (name.Length == 4 && name.StartsWith("Key")) name = "Alpha" + name[3];
			else if (name.Length == 4 && name.StartsWith("Pad")) name = "Keypad" + name[3];
			KeyCode code;
			return Enum.TryParse(name, out code) ? new[] { code } : new KeyCode[0];
		}
	}

	public class DeviceBindingSource : BindingSource
	{
		public InputControlType Control { get; private set; }
		public DeviceBindingSource(InputControlType control) { Control = control; }
		public override float GetValue(InputDevice device) { return device.GetControl(Control).Value; }
		public override bool Equals(object o) { DeviceBindingSource d = o as DeviceBindingSource; return d != null && d.Control == Control; }
		public override int GetHashCode() { return Control.GetHashCode(); }
	}

	/// <summary>
	/// Nothing in this stub calls these callbacks or starts listening, unlike InControl, where an
	/// action listening for a binding reports each candidate through OnBindingFound and then
	/// OnBindingAdded or OnBindingRejected.
	/// </summary>
	public class BindingListenOptions
	{
		public bool IncludeUnknownControllers;
		public Func<PlayerAction, BindingSource, bool> OnBindingFound;
		public Action<PlayerAction, BindingSource> OnBindingAdded;
		public Action<PlayerAction, BindingSource, BindingSourceRejectionType> OnBindingRejected;
	}

	public class PlayerAction
	{
		public string Name { get; private set; }
		readonly List<BindingSource> bindings = new List<BindingSource>();
		internal bool current, previous;
		internal bool listening;

		public PlayerAction(string name, PlayerActionSet owner)
		{
			Name = name;
			owner.actions.Add(this);
		}

		public void AddDefaultBinding(Key key) { AddBinding(new KeyBindingSource(key)); }
		public void AddDefaultBinding(InputControlType control) { AddBinding(new DeviceBindingSource(control)); }

		void AddBinding(BindingSource b)
		{
			if (!bindings.Contains(b)) bindings.Add(b);
		}

		public float Value
		{
			get
			{
				float v = 0f;
				InputDevice device = InputManager.ActiveDevice;
				foreach (BindingSource b in bindings) v = Math.Max(v, b.GetValue(device));
				return v;
			}
		}

		public bool IsPressed { get { return Value > 0.5f; } }
		/// <summary>True on the frame the action becomes pressed.</summary>
		public bool WasPressed { get { return current && !previous; } }

		public void StopListeningForBinding() { listening = false; }
	}

	public class PlayerTwoAxisAction
	{
		readonly PlayerAction negX, posX, negY, posY;
		internal bool current, previous;

		internal PlayerTwoAxisAction(PlayerAction negX, PlayerAction posX, PlayerAction negY, PlayerAction posY)
		{
			this.negX = negX; this.posX = posX; this.negY = negY; this.posY = posY;
		}

		public float X { get { return posX.Value - negX.Value; } }
		public float Y { get { return posY.Value - negY.Value; } }
		public Vector2 Value { get { return new Vector2(X, Y); } }
		public bool IsPressed { get { return Math.Abs(X) > 0.5f || Math.Abs(Y) > 0.5f; } }
		public bool WasPressed { get { return current && !previous; } }
	}

	public abstract class PlayerActionSet
	{
		internal readonly List<PlayerAction> actions = new List<PlayerAction>();
		readonly List<PlayerTwoAxisAction> twoAxis = new List<PlayerTwoAxisAction>();
		public BindingListenOptions ListenOptions = new BindingListenOptions();

		protected PlayerActionSet()
		{
			InputManager.Hook();
			InputManager.sets.Add(new WeakReference<PlayerActionSet>(this));
		}

		protected PlayerAction CreatePlayerAction(string name) { return new PlayerAction(name, this); }

		protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
		{
			PlayerTwoAxisAction a = new PlayerTwoAxisAction(negativeX, positiveX, negativeY, positiveY);
			twoAxis.Add(a);
			return a;
		}

		internal void Update()
		{
			foreach (PlayerAction a in actions) { a.previous = a.current; a.current = a.IsPressed; }
			foreach (PlayerTwoAxisAction a in twoAxis) { a.previous = a.current; a.current = a.IsPressed; }
		}
	}
}
