/*
 * Static helpers shared by the input UI and gameplay code: vibration on InControl's active device,
 * joystick detection through Unity's joystick name list, conversion of Unity KeyCodes into
 * InControl Keys, and display labels for keys and pad buttons. ControllerPopup relies on
 * KeyCode2InControlKey while capturing a new binding. ControllerTextMgr picks GetButtonName or
 * GetKeyName depending on IsConnected. No instance state is used; results depend only on the
 * arguments, the game DB and whatever device InControl reports as active at the time of the call.
 */
using UnityEngine;
using System.Collections;
using InControl;

public class ControllerMgr : MonoBehaviour
{
	/// <summary>
	/// Static, so every caller reads and writes one process-wide value, 0.25 by default.
	/// </summary>
	public static float deadZone = 0.25f;

	/// <summary>
	/// Only the device InControl currently reports as active is addressed; its two motors are set
	/// to zero.
	/// </summary>
	public static void StopVibration()
	{
		InputManager.ActiveDevice.Vibrate(0.0F, 0.0F);
	}

	/// <summary>
	/// Translates one case at a time. Any code not listed, such as mouse or joystick buttons, falls
	/// to default and yields Key.None, which ControllerPopup.Update treats as a rejected capture.
	/// </summary>
	public static Key KeyCode2InControlKey(KeyCode code)
	{
		switch (code) {
		case KeyCode.None:
			return Key.None;
		case KeyCode.LeftShift:
			return Key.LeftShift;
		case KeyCode.LeftAlt:
			return Key.LeftAlt;
		case KeyCode.LeftCommand:
			return Key.LeftCommand;
		case KeyCode.LeftControl:
			return Key.LeftControl;
		case KeyCode.RightShift:
			return Key.RightShift;
		case KeyCode.RightAlt:
			return Key.RightAlt;
		case KeyCode.RightCommand:
			return Key.RightCommand;
		case KeyCode.RightControl:
			return Key.RightControl;
		case KeyCode.Escape:
			return Key.Escape;
		case KeyCode.F1:
			return Key.F1;
		case KeyCode.F2:
			return Key.F2;
		case KeyCode.F3:
			return Key.F3;
		case KeyCode.F4:
			return Key.F4;
		case KeyCode.F5:
			return Key.F5;
		case KeyCode.F6:
			return Key.F6;
		case KeyCode.F7:
			return Key.F7;
		case KeyCode.F8:
			return Key.F8;
		case KeyCode.F9:
			return Key.F9;
		case KeyCode.F10:
			return Key.F10;
		case KeyCode.F11:
			return Key.F11;
		case KeyCode.F12:
			return Key.F12;
		// Top-row digits (AlphaN) become KeyN while keypad digits further down become PadN, so the
		// two rows stay distinct bindings.
		case KeyCode.Alpha0:
			return Key.Key0;
		case KeyCode.Alpha1:
			return Key.Key1;
		case KeyCode.Alpha2:
			return Key.Key2;
		case KeyCode.Alpha3:
			return Key.Key3;
		case KeyCode.Alpha4:
			return Key.Key4;
		case KeyCode.Alpha5:
			return Key.Key5;
		case KeyCode.Alpha6:
			return Key.Key6;
		case KeyCode.Alpha7:
			return Key.Key7;
		case KeyCode.Alpha8:
			return Key.Key8;
		case KeyCode.Alpha9:
			return Key.Key9;
		case KeyCode.A:
			return Key.A;
		case KeyCode.B:
			return Key.B;
		case KeyCode.C:
			return Key.C;
		case KeyCode.D:
			return Key.D;
		case KeyCode.E:
			return Key.E;
		case KeyCode.F:
			return Key.F;
		case KeyCode.G:
			return Key.G;
		case KeyCode.H:
			return Key.H;
		case KeyCode.I:
			return Key.I;
		case KeyCode.J:
			return Key.J;
		case KeyCode.K:
			return Key.K;
		case KeyCode.L:
			return Key.L;
		case KeyCode.M:
			return Key.M;
		case KeyCode.N:
			return Key.N;
		case KeyCode.O:
			return Key.O;
		case KeyCode.P:
			return Key.P;
		case KeyCode.Q:
			return Key.Q;
		case KeyCode.R:
			return Key.R;
		case KeyCode.S:
			return Key.S;
		case KeyCode.T:
			return Key.T;
		case KeyCode.U:
			return Key.U;
		case KeyCode.V:
			return Key.V;
		case KeyCode.W:
			return Key.W;
		case KeyCode.X:
			return Key.X;
		case KeyCode.Y:
			return Key.Y;
		case KeyCode.Z:
			return Key.Z;
		case KeyCode.BackQuote:
			return Key.Backquote;
		case KeyCode.Minus:
			return Key.Minus;
		case KeyCode.Equals:
			return Key.Equals;
		case KeyCode.Backspace:
			return Key.Backspace;
		case KeyCode.Tab:
			return Key.Tab;
		case KeyCode.LeftBracket:
			return Key.LeftBracket;
		case KeyCode.RightBracket:
			return Key.RightBracket;
		case KeyCode.Backslash:
			return Key.Backslash;
		case KeyCode.Semicolon:
			return Key.Semicolon;
		case KeyCode.Quote:
			return Key.Quote;
		case KeyCode.Return:
			return Key.Return;
		case KeyCode.Comma:
			return Key.Comma;
		case KeyCode.Period:
			return Key.Period;
		case KeyCode.Slash:
			return Key.Slash;
		case KeyCode.Space:
			return Key.Space;
		case KeyCode.Insert:
			return Key.Insert;
		case KeyCode.Delete:
			return Key.Delete;
		case KeyCode.Home:
			return Key.Home;
		case KeyCode.End:
			return Key.End;
		case KeyCode.PageUp:
			return Key.PageUp;
		case KeyCode.PageDown:
			return Key.PageDown;
		case KeyCode.LeftArrow:
			return Key.LeftArrow;
		case KeyCode.RightArrow:
			return Key.RightArrow;
		case KeyCode.UpArrow:
			return Key.UpArrow;
		case KeyCode.DownArrow:
			return Key.DownArrow;
		case KeyCode.Keypad0:
			return Key.Pad0;
		case KeyCode.Keypad1:
			return Key.Pad1;
		case KeyCode.Keypad2:
			return Key.Pad2;
		case KeyCode.Keypad3:
			return Key.Pad3;
		case KeyCode.Keypad4:
			return Key.Pad4;
		case KeyCode.Keypad5:
			return Key.Pad5;
		case KeyCode.Keypad6:
			return Key.Pad6;
		case KeyCode.Keypad7:
			return Key.Pad7;
		case KeyCode.Keypad8:
			return Key.Pad8;
		case KeyCode.Keypad9:
			return Key.Pad9;
		case KeyCode.Numlock:
			return Key.Numlock;
		case KeyCode.KeypadDivide:
			return Key.PadDivide;
		case KeyCode.KeypadMultiply:
			return Key.PadMultiply;
		case KeyCode.KeypadMinus:
			return Key.PadMinus;
		case KeyCode.KeypadPlus:
			return Key.PadPlus;
		case KeyCode.KeypadEnter:
			return Key.PadEnter;
		case KeyCode.KeypadPeriod:
			return Key.PadPeriod;
		case KeyCode.Clear:
			return Key.Clear;
		case KeyCode.KeypadEquals:
			return Key.PadEquals;
		case KeyCode.F13:
			return Key.F13;
		case KeyCode.F14:
			return Key.F14;
		case KeyCode.F15:
			return Key.F15;
		default:
			return Key.None;
		}
	}
	
	/// <summary>
	/// An iterator, so it does nothing unless run with StartCoroutine. It runs both motors of the
	/// active device for a while, then stops them, and exits before vibrating when no game DB
	/// exists or the saved vibration option is off.
	/// </summary>
	public static IEnumerator SetVibration(int playerIndex, float leftMotor, float rightMotor, float sec,
	                                                float leftTriggerLevel = 0, float rightTriggerLevel = 0)
	{
	    GameDB gamedb = SceneMgr.GetGameDB();
	    // Either condition ends the coroutine at once, leaving the device as it was.
	    if (gamedb == null || (gamedb != null && gamedb.savData.options.vibration == false)) yield break;
	
		InputManager.ActiveDevice.Vibrate(leftMotor, rightMotor);
		// WaitForSeconds counts scaled time, so multiplying by timeScale keeps the real duration
		// near sec; at timeScale 0.5 and sec 1 it waits 0.5 scaled seconds, about one real second.
		yield return new WaitForSeconds(sec * Time.timeScale);
		// Overlapping calls share the one active device, so whichever finishes first stops the
		// motors for all of them.
		InputManager.ActiveDevice.Vibrate(0, 0);
	}

	/// <summary>
	/// Unity keeps an empty string for slots of unplugged pads, so only a non-empty name counts.
	/// {"", ""} gives false, {"", "Pad"} gives true, and a null or empty array gives false.
	/// </summary>
	public static bool IsConnected()
	{
		string[] names = Input.GetJoystickNames ();
		if (names != null) {
			for (int i = 0; i < names.Length; i++) {
				if(names[i].Length > 0)
				{
					return true;
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// Starts from the enum name and overrides it for keys whose name is long or has a symbol:
	/// Return becomes "Enter", Key5 becomes "5", LeftShift becomes "LShift". Keys not in the chain,
	/// such as letters and F-keys, keep their enum name, e.g. Key.F10 gives "F10".
	/// ControllerTextMgr sizes its backing sprite by the length of this label.
	/// </summary>
	public static string GetRealKeyName(Key key)
	{
		string name = key.ToString ();

		if (key == Key.Escape) {
			name = "Esc";
		} else if (key == Key.Backquote) {
			name = "`";
		} else if (key == Key.Minus) {
			name = "-";
		} else if (key == Key.Equals) {
			name = "=";
		} else if (key == Key.Backspace) {
			// Backspace and the arrows use single glyphs, which keeps them at one character for
			// ControllerTextMgr's sprite sizing.
			name = "←";
		} else if (key == Key.LeftBracket) {
			name = "[";
		} else if (key == Key.RightBracket) {
			name = "]";
		} else if (key == Key.Backslash) {
			name = "|";
		} else if (key == Key.Semicolon) {
			name = ";";
		} else if (key == Key.Quote) {
			name = "'";
		} else if (key == Key.Return) {
			name = "Enter";
		} else if (key == Key.Comma) {
			name = ",";
		} else if (key == Key.Period) {
			name = ".";
		} else if (key == Key.Slash) {
			name = "/";
		} else if (key == Key.LeftArrow) {
			name = "◀";
		} else if (key == Key.RightArrow) {
			name = "▶";
		} else if (key == Key.UpArrow) {
			name = "▲";
		} else if (key == Key.DownArrow) {
			name = "▼";
		} else if (key == Key.PadDivide) {
			name = "Pad /";
		} else if (key == Key.PadMultiply) {
			name = "Pad *";
		} else if (key == Key.PadMinus) {
			name = "Pad -";
		} else if (key == Key.PadPlus) {
			name = "Pad +";
		} else if (key == Key.PadEnter) {
			name = "Pad Ent";
		} else if (key == Key.PadPeriod) {
			name = "Pad .";
		} else if (key == Key.PadEquals) {
			name = "Pad =";
		} else if (key == Key.Key0) {
			name = "0";
		} else if (key == Key.Key1) {
			name = "1";
		} else if (key == Key.Key2) {
			name = "2";
		} else if (key == Key.Key3) {
			name = "3";
		} else if (key == Key.Key4) {
			name = "4";
		} else if (key == Key.Key5) {
			name = "5";
		} else if (key == Key.Key6) {
			name = "6";
		} else if (key == Key.Key7) {
			name = "7";
		} else if (key == Key.Key8) {
			name = "8";
		} else if (key == Key.Key9) {
			name = "9";
		} else if (key == Key.Pad0) {
			name = "Pad 0";
		} else if (key == Key.Pad1) {
			name = "Pad 1";
		} else if (key == Key.Pad2) {
			name = "Pad 2";
		} else if (key == Key.Pad3) {
			name = "Pad 3";
		} else if (key == Key.Pad4) {
			name = "Pad 4";
		} else if (key == Key.Pad5) {
			name = "Pad 5";
		} else if (key == Key.Pad6) {
			name = "Pad 6";
		} else if (key == Key.Pad7) {
			name = "Pad 7";
		} else if (key == Key.Pad8) {
			name = "Pad 8";
		} else if (key == Key.Pad9) {
			name = "Pad 9";
		} else if (key == Key.Command) {
			name = "Cmd";
		} else if (key == Key.Control) {
			name = "Ctrl";
		} else if (key == Key.Delete) {
			name = "Del";
		} else if (key == Key.PageUp) {
			name = "PgUp";
		} else if (key == Key.PageDown) {
			name = "PgDown";
		} else if (key == Key.Clear) {
			name = "Clr";
		} else if (key == Key.Numlock) {
			name = "Numlock";
		} else if (key == Key.LeftShift) {
			name = "LShift";
		} else if (key == Key.LeftAlt) {
			name = "LAlt";
		} else if (key == Key.LeftCommand) {
			name = "LCmd";
		} else if (key == Key.LeftControl) {
			name = "LCtrl";
		} else if (key == Key.RightShift) {
			name = "RShift";
		} else if (key == Key.RightAlt) {
			name = "RAlt";
		} else if (key == Key.RightCommand) {
			name = "RCmd";
		} else if (key == Key.RightControl) {
			name = "RCtrl";
		}

		return name;
	}
	
	/// <summary>
	/// Resolves a placeholder written into a prompt to the key bound now: "Z", "X", "C" and "V"
	/// stand for color1-3 and combo; "▲", "◀", "▶" and "R" stand for jump, left, right and back.
	/// Any other string is returned unchanged. The bound key goes through GetRealKeyName, so color1
	/// bound to Return shows "Enter".
	/// </summary>
	public static string GetKeyName(string name)
	{
		// Bindings are read on every call, so labels built after ControllerPopup.Apply show the
		// new layout.
		GameDB.inputData inputData = SceneMgr.GetGameDB ().GetInputData ();

		if (name == "Z") {
			name = GetRealKeyName (inputData.color1);
		} else if (name == "X") {
			name = GetRealKeyName (inputData.color2);
		} else if (name == "C") {
			name = GetRealKeyName (inputData.color3);
		} else if (name == "V") {
			name = GetRealKeyName (inputData.combo);
		} else if (name == "▲") {
			name = GetRealKeyName (inputData.jump);
		} else if (name == "◀") {
			name = GetRealKeyName (inputData.left);
		} else if (name == "▶") {
			name = GetRealKeyName (inputData.right);
		} else if (name == "R") {
			name = GetRealKeyName (inputData.back);
		}

		return name;
	}

	/// <summary>
	/// Rewrites the labels A, B, X, Y, LB, LT, RB and RT by matching substrings of the active
	/// device's name; any other label or device keeps the input. "PlayStation" is tested before
	/// "OUYA" in each branch, so a name containing both gets the PlayStation label. Example: "B" on
	/// a device named with "PlayStation" returns "○".
	/// </summary>
	public static string GetButtonName(string name)
	{
		if (name == "A") {
			if(InputManager.ActiveDevice.Name.Contains("PlayStation"))
			{
				name = "X";
			}
			else if(InputManager.ActiveDevice.Name.Contains("OUYA"))
			{
				name = "O";
			}
		}
		else if (name == "B") {
			if(InputManager.ActiveDevice.Name.Contains("PlayStation"))
			{
				name = "○";
			}
			else if(InputManager.ActiveDevice.Name.Contains("OUYA"))
			{
				name = "A";
			}
		}
		else if (name == "X") {
			if(InputManager.ActiveDevice.Name.Contains("PlayStation"))
			{
				name = "□";
			}
			else if(InputManager.ActiveDevice.Name.Contains("OUYA"))
			{
				name = "U";
			}
		}
		else if (name == "Y") {
			if(InputManager.ActiveDevice.Name.Contains("PlayStation"))
			{
				name = "△";
			}
			else if(InputManager.ActiveDevice.Name.Contains("OUYA"))
			{
				name = "Y";
			}
		}
		else if (name == "LB") {
			if(InputManager.ActiveDevice.Name.Contains("PlayStation")){
				name = "L1";
			}
		}
		else if (name == "LT") {
			if(InputManager.ActiveDevice.Name.Contains("PlayStation")){
				name = "L2";
			}
		}
		else if (name == "RB") {
			if(InputManager.ActiveDevice.Name.Contains("PlayStation")){
				name = "R1";
			}
		}
		else if (name == "RT") {
			if(InputManager.ActiveDevice.Name.Contains("PlayStation")){
				name = "R2";
			}
		}
		
		return name;
	}
}
