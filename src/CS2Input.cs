/*
 * Builds the game's InControl action set. It defines named actions for the colour buttons, combo,
 * back, start and jump, plus two groups of four directions that are combined into two two-axis
 * controls. Init must run first, because it creates every action before CreateWithDefaultBindings
 * attaches bindings to them. Each action first gets one binding read from the game database's
 * input data, then fixed controller bindings, so it responds to both the configured source and a
 * gamepad. The set also installs the listen options that control interactive rebinding.
 */
using UnityEngine;
using InControl;




// This class defines all of our game actions and default bindings.
public class CS2Input : PlayerActionSet {

    public PlayerAction Color1;
    public PlayerAction Color2;
    public PlayerAction Color3;
    public PlayerAction Combo;
    public PlayerAction Back;
    public PlayerAction Start;
    public PlayerAction Jump;

    /// <summary>
    /// Digital directions that feed Move; the left stick and the D-pad both drive them.
    /// </summary>
    public PlayerAction Left;
    public PlayerAction Right;
    public PlayerAction Up;
    public PlayerAction Down;

    /// <summary>
    /// Right-stick directions, combined into Axis.
    /// </summary>
    public PlayerAction AxisLeft;
    public PlayerAction AxisRight;
    public PlayerAction AxisUp;
    public PlayerAction AxisDown;

    /// <summary>
    /// Two-axis values built from the direction actions above; read these for a vector instead of
    /// polling the four single directions.
    /// </summary>
    public PlayerTwoAxisAction Move;
    public PlayerTwoAxisAction Axis;

    /// <summary>
    /// Creation must come before binding; reversing the two calls would call AddDefaultBinding on
    /// null fields.
    /// </summary>
    public void Init()
    {       
        PlayerActions();
        CreateWithDefaultBindings();
    }


    void PlayerActions()
    {

        Color1 = CreatePlayerAction("Color1");
        Color2 = CreatePlayerAction("Color2");
        Color3 = CreatePlayerAction("Color3");
        Combo = CreatePlayerAction("Combo");
        Back = CreatePlayerAction("Back");
        Start = CreatePlayerAction("Start");
        Jump = CreatePlayerAction("Jump");

        Left = CreatePlayerAction("Move Left");
        Right = CreatePlayerAction("Move Right");
        Up = CreatePlayerAction("Move Up");
        Down = CreatePlayerAction("Move Down");

        AxisLeft = CreatePlayerAction("Axis Left");
        AxisRight = CreatePlayerAction("Axis Right");
        AxisUp = CreatePlayerAction("Axis Up");
        AxisDown = CreatePlayerAction("Axis Down");

        // Left and Down are passed as the negative sides, so holding Right and Up gives positive X
        // and Y.
        Move = CreateTwoAxisPlayerAction(Left, Right, Down, Up);
        Axis = CreateTwoAxisPlayerAction(AxisLeft, AxisRight, AxisDown, AxisUp);

    }


    /// <summary>
    /// Public, but it relies on PlayerActions having already filled every field.
    /// </summary>
    public void CreateWithDefaultBindings()
    {
        // Fetched once; its fields supply the first, database-driven binding of each action.
        GameDB.inputData data = SceneMgr.GetGameDB().GetInputData();

        Color1.AddDefaultBinding(  data.color1);
        Color2.AddDefaultBinding(  data.color2);
        Color3.AddDefaultBinding(  data.color3);
        Combo.AddDefaultBinding(   data.combo);
        Back.AddDefaultBinding(    data.back);
        Jump.AddDefaultBinding(    data.jump);
        Start.AddDefaultBinding(    data.start);

        Up.AddDefaultBinding(      data.up);
        Down.AddDefaultBinding(    data.down);
        Left.AddDefaultBinding(    data.left);
        Right.AddDefaultBinding(   data.right);           


        AxisUp.AddDefaultBinding(      data.axisUp);
        AxisDown.AddDefaultBinding(    data.axisDown);
        AxisLeft.AddDefaultBinding(    data.axisLeft);
        AxisRight.AddDefaultBinding(   data.axisRight);



        // These overlap with Combo below: Action3 fires both Color1 and Combo, and Action2 fires
        // both Color3 and Combo.
        Color1.AddDefaultBinding( InputControlType.Action3 );
        Color2.AddDefaultBinding( InputControlType.Action4 );
        Color3.AddDefaultBinding( InputControlType.Action2 );

        Combo.AddDefaultBinding( InputControlType.RightTrigger );
        Combo.AddDefaultBinding( InputControlType.RightBumper );
        Combo.AddDefaultBinding( InputControlType.Action2 );
        Combo.AddDefaultBinding( InputControlType.Action3 );

        Jump.AddDefaultBinding( InputControlType.Action1 );
        Start.AddDefaultBinding( InputControlType.Command ); 

        // The stick and the D-pad are bound to the same four actions, so either one moves.
        Left.AddDefaultBinding( InputControlType.LeftStickLeft );  
        Right.AddDefaultBinding( InputControlType.LeftStickRight );
        Up.AddDefaultBinding( InputControlType.LeftStickUp );
        Down.AddDefaultBinding( InputControlType.LeftStickDown );

        Left.AddDefaultBinding( InputControlType.DPadLeft );
        Right.AddDefaultBinding( InputControlType.DPadRight );
        Up.AddDefaultBinding( InputControlType.DPadUp );
        Down.AddDefaultBinding( InputControlType.DPadDown );

        AxisLeft.AddDefaultBinding( InputControlType.RightStickLeft );  
        AxisRight.AddDefaultBinding( InputControlType.RightStickRight );
        AxisUp.AddDefaultBinding( InputControlType.RightStickUp );
        AxisDown.AddDefaultBinding( InputControlType.RightStickDown );

        ListenOptions.IncludeUnknownControllers = true; // Detects unknown controllers and may work with unusual hardware.

        // While an action is being rebound, pressing Escape stops listening, and returning false
        // rejects Escape as the new binding; any other binding found is accepted.
        ListenOptions.OnBindingFound = (action, binding) => {
            if (binding == new KeyBindingSource( Key.Escape ))
            {
                action.StopListeningForBinding();
                return false;
            }

            return true;
        };



        ListenOptions.OnBindingAdded += (action, binding) =>
        {
            
        };


        ListenOptions.OnBindingRejected += (action, binding, reason) =>
        {
            
        };
    }
}
