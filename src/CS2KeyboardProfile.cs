/*
 * Declares an InControl device profile that turns keyboard keys into virtual controller controls,
 * so keyboard players reach the same CS2Input actions as a gamepad. Button mappings target face
 * buttons, the right trigger and Start, and analog mappings send two key sets to the left stick
 * directions. Handles reuse the CS2Input action names, but what links a key to an action is its
 * Target, the control type that CS2Input binds.
 */
using UnityEngine;
using InControl;


// Unity supports many different keyboard layouts, so it's essential
// to create your own custom input device profiles for them.
public class CS2KeyboardProfile : CustomInputDeviceProfile
{
    /// <summary>
    /// Mappings are assigned in the constructor, so every instance carries the same fixed layout.
    /// </summary>
    public CS2KeyboardProfile()
    {
        Name = "Keyboard/Mouse";
        Meta = "A keyboard and mouse combination profile appropriate for FPS.";

        // Each button takes either of two keys, except Jump and Start. Because Color1 targets
        // Action3, which CS2Input also binds to Combo, pressing Z fires both Color1 and Combo.
        ButtonMappings = new[] {

            new InputControlMapping {
                Handle = "Color1",
                Target = InputControlType.Action3,
                Source = KeyCodeButton( KeyCode.Z, KeyCode.L )
            },

            new InputControlMapping {
                Handle = "Color2",
                Target = InputControlType.Action4,
                Source = KeyCodeButton( KeyCode.X, KeyCode.Semicolon )
            },

            new InputControlMapping {
                Handle = "Color3",
                Target = InputControlType.Action2,
                Source = KeyCodeButton( KeyCode.C, KeyCode.Quote )
            },

            new InputControlMapping {
                Handle = "Jump",
                Target = InputControlType.Action1,
                Source = KeyCodeButton( KeyCode.Space )
            },

            new InputControlMapping {
                Handle = "Combo",
                Target = InputControlType.RightTrigger,
                Source = KeyCodeButton( KeyCode.V, KeyCode.K )
            },

            new InputControlMapping {
                Handle = "Start",
                Target = InputControlType.Start,
                Source = KeyCodeButton( KeyCode.Escape )
            }

        };
        
        // These four targets are the left stick directions that CS2Input binds to Left, Right, Up
        // and Down, so W or the up arrow pushes Move upward.
        AnalogMappings = new[] {
            
            // Please note that because the OSX player does not correctly grab
            // joysticks that are not Xbox 360 controllers, we have to map these
            // as keyboard inputs instead.
            new InputControlMapping {
                Handle = "Move Up",
                Target = InputControlType.LeftStickUp,
                Source = KeyCodeButton( KeyCode.W, KeyCode.UpArrow )
            },
            new InputControlMapping {
                Handle = "Move Down",
                Target = InputControlType.LeftStickDown,
                Source = KeyCodeButton( KeyCode.S, KeyCode.DownArrow )
            },
            new InputControlMapping {
                Handle = "Move Left",
                Target = InputControlType.LeftStickLeft,
                Source = KeyCodeButton( KeyCode.A, KeyCode.LeftArrow )
            },
            new InputControlMapping {
                Handle = "Move Right",
                Target = InputControlType.LeftStickRight,
                Source = KeyCodeButton( KeyCode.D, KeyCode.RightArrow )
            }
           
        };

    }
}
