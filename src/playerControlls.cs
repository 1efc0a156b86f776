/*
 * Keeps two sets of bindings side by side: keyboard KeyCodes, and gamepad buttons matched by their
 * Input System display name. It turns both into per-action flags that other scripts read. Each
 * frame, Update compares the gamepad's pressed buttons with the previous frame and sends each
 * change, by name, to change_button_state; the keyboard flags change only when get_key_state is
 * called, since Update never calls it. GetGpButtonState consumes a press and starts
 * RepeatWhileHeld, which sets the flag again at a shrinking interval while the button stays down.
 * On Start, bindings load from two JSON files in persistentDataPath, and a missing file is written
 * from the current defaults.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

public class playerControlls : MonoBehaviour
{
    [Header("keyboard")]
    [Header("basic movement")]
    public KeyCode left = KeyCode.A;
    public KeyCode up = KeyCode.W;
    public KeyCode down = KeyCode.S;
    public KeyCode right = KeyCode.D;
    
    [Header("gravity controll")]
    public KeyCode gravity_left = KeyCode.LeftArrow;
    public KeyCode gravity_up = KeyCode.UpArrow;
    public KeyCode gravity_down = KeyCode.DownArrow;
    public KeyCode gravity_right = KeyCode.RightArrow;

    [Header("crouch / jump etc")]
    public KeyCode jump = KeyCode.Space;
    public KeyCode crouch = KeyCode.LeftShift;

    [Header("menu")]
    public KeyCode pause = KeyCode.Escape;
    public KeyCode Next = KeyCode.C;
    public KeyCode Back = KeyCode.X;
    public KeyCode Skip = KeyCode.F;

    [Header("editor")]
    public KeyCode selectBlock = KeyCode.C;
    public KeyCode DeSelectBlock = KeyCode.X;
    public KeyCode BlockChangeUp = KeyCode.W;
    public KeyCode BlockChangeDown = KeyCode.S;
    public KeyCode BlockChangeLeft = KeyCode.A;
    public KeyCode BlockChangeRight = KeyCode.D;
    public KeyCode BlockAddY = KeyCode.J;
    public KeyCode BlockDelY = KeyCode.N;
    public KeyCode BlockAddX = KeyCode.K;
    public KeyCode BlockDelX = KeyCode.M;

    [Header("controller")]
    [Header("controller button down")]
    public ButtonState GP_left = new ButtonState(){IsPressed = false, displayName = "Left Stick Left"};
    public ButtonState GP_up = new ButtonState(){IsPressed = false, displayName = "Left Stick Up"};
    public ButtonState GP_down = new ButtonState(){IsPressed = false, displayName = "Left Stick Down"};
    public ButtonState GP_right = new ButtonState(){IsPressed = false, displayName = "Left Stick Right"};

    [Header("gravity controll")]
    public ButtonState GP_gravity_left = new ButtonState(){IsPressed = false, displayName = "Right Stick Left"};
    public ButtonState GP_gravity_up = new ButtonState(){IsPressed = false, displayName = "Right Stick Up"};
    public ButtonState GP_gravity_down = new ButtonState(){IsPressed = false, displayName = "Right Stick Down"};
    public ButtonState GP_gravity_right = new ButtonState(){IsPressed = false, displayName = "Right Stick Right"};

    [Header("crouch / jump etc")]
    public ButtonState GP_jump = new ButtonState(){IsPressed = false, displayName = "A"};
    public ButtonState GP_crouch = new ButtonState(){IsPressed = false, displayName = "Left Stick Press"};

    [Header("menu")]
    public ButtonState GP_pause = new ButtonState(){IsPressed = false, displayName = "Start"};
    public ButtonState GP_Next = new ButtonState(){IsPressed = false, displayName = "A"};
    public ButtonState GP_Back = new ButtonState(){IsPressed = false, displayName = "B"};
    public ButtonState GP_Skip = new ButtonState(){IsPressed = false, displayName = "X"};

    [Header("editor")]
    public ButtonState GP_selectBlock = new ButtonState(){IsPressed = false, displayName = "A"};
    public ButtonState GP_DeSelectBlock = new ButtonState(){IsPressed = false, displayName = "B"};
    public ButtonState GP_BlockChangeUp = new ButtonState(){IsPressed = false, displayName = "Left Stick Up"};
    public ButtonState GP_BlockChangeDown = new ButtonState(){IsPressed = false, displayName = "Left Stick Down"};
    public ButtonState GP_BlockChangeLeft = new ButtonState(){IsPressed = false, displayName = "Left Stick Left"};
    public ButtonState GP_BlockChangeRight = new ButtonState(){IsPressed = false, displayName = "Left Stick Right"};
    public ButtonState GP_BlockAddY = new ButtonState(){IsPressed = false, displayName = "Left Trigger"};
    public ButtonState GP_BlockDelY = new ButtonState(){IsPressed = false, displayName = "Left Bumper"};
    public ButtonState GP_BlockAddX = new ButtonState(){IsPressed = false, displayName = "Right Trigger"};
    public ButtonState GP_BlockDelX = new ButtonState(){IsPressed = false, displayName = "Right Bumper"};

    [Header("basic movement")]
    public bool left_down;
    public bool up_down;
    public bool down_down;
    public bool right_down;
    [Header("gravity controll")]
    public bool gravity_left_down;
    public bool gravity_up_down;
    public bool gravity_down_down;
    public bool gravity_right_down;
    [Header("crouch / jump etc")]
    public bool jump_down;
    public bool crouch_down;
    [Header("menu")]
    public bool pause_down;
    public bool Next_down;
    public bool Back_down;
    public bool Skip_down;
    [Header("editor")]
    public bool selectBlock_down;
    public bool DeSelectBlock_down;
    public bool BlockChangeUp_down;
    public bool BlockChangeDown_down;
    public bool BlockChangeLeft_down;
    public bool BlockChangeRight_down;
    public bool BlockAddY_down;
    public bool BlockDelY_down;
    public bool BlockAddX_down;
    public bool BlockDelX_down;
    
    [Header("config")]
    public bool goodControlls = true;

    /// <summary>
    /// Both paths sit under Application.persistentDataPath and are rebuilt on every access;
    /// SaveKeyControls, SaveGpControls and LoadControls all use them.
    /// </summary>
    private string keyboardConfigPath => Path.Combine(Application.persistentDataPath, "keyboard.config.json");
    private string controllerConfigPath => Path.Combine(Application.persistentDataPath, "controller.config.json");

    /// <summary>
    /// Display names of buttons whose RepeatWhileHeld is running. It is keyed by name, so while one
    /// runs, another ButtonState with the same name cannot start its own.
    /// </summary>
    private HashSet<string> activeCoroutines = new HashSet<string>();
    [Header("script checks")]
    public List<ButtonControl> current_pressed_buttons;
    public List<ButtonControl> old_pressed_buttons = new List<ButtonControl>();

    private void Start()
    {
        LoadControls();
    }

    private void Update()
    {
        // A pad that disappears releases the buttons it held; with no gamepad the states keep
        // whatever they were last set to.
        if (Gamepad.current != null)
        {
            // Every ButtonControl on the pad that reads as pressed right now, rebuilt from scratch
            // each frame.
            current_pressed_buttons = Gamepad.current.allControls
                .OfType<ButtonControl>()
                .Where(control => control.isPressed)
                .ToList();

            // Set differences: with last frame {A} and this frame {A, B}, newPressed is {B} and
            // newReleased is empty. Each press or release is therefore handled once, not on every
            // frame it is held.
            List<ButtonControl> newPressed = current_pressed_buttons.Except(old_pressed_buttons).ToList();
            List<ButtonControl> newReleased = old_pressed_buttons.Except(current_pressed_buttons).ToList();

            if (newPressed.Count > 0)
            {
                foreach (var btn in newPressed)
                {
                    change_button_state(btn.displayName, true);
                    // Only one name is stored, so if several buttons go down in one frame, the
                    // last one in the list is what remains.
                    PlayerPrefs.SetString("newest_pushed_button", btn.displayName);
                }
            }
            if (newReleased.Count > 0)
            {
                foreach (var btn in newReleased)
                {
                    change_button_state(btn.displayName, false);
                    PlayerPrefs.SetString("newest_released_button", btn.displayName);
                }
            }

            // A fresh copy, so next frame's comparison is against this frame's contents.
            old_pressed_buttons = current_pressed_buttons.ToList();
        }
        else
        {
            // The pad is gone, so every button it last reported is released. Clearing the list
            // lets a reconnected pad start with no presses carried over.
            foreach (var btn in old_pressed_buttons)
            {
                change_button_state(btn.displayName, false);
            }
            old_pressed_buttons.Clear();
        }
    }

    /// <summary>
    /// Returns the flag and clears it at once, so one press is reported to one reading only. It
    /// also starts RepeatWhileHeld for this name unless one is running; that coroutine sets
    /// IsPressed again after 1 s, 0.5 s and so on while the button stays down.
    /// </summary>
    public bool GetGpButtonState(ButtonState buttonState)
    {
        bool result = buttonState.IsPressed;

        buttonState.IsPressed = false;

        if (!activeCoroutines.Contains(buttonState.displayName))
        {
            StartCoroutine(RepeatWhileHeld(buttonState));
        }

        return result;
    }

    /// <summary>
    /// Reads the flag without clearing it or starting a repeat, so any number of callers can check
    /// it in the same frame.
    /// </summary>
    public bool GetGpButtonStateHarmless(ButtonState buttonState)
    {
        return buttonState.IsPressed;
    }

    /// <summary>
    /// Clears the caller's own bool through ref, for example one of the *_down fields.
    /// </summary>
    public void ResetButtonState(ref bool buttonState)
    {
        buttonState = false;
    }

    [Serializable]
    public class ButtonState
    {
        public bool IsPressed;
        public string displayName;
    }

    /// <summary>
    /// Each binding is tested on its own, with no early exit, so every binding that shares the name
    /// gets new_val. A name that matches no binding changes nothing.
    /// </summary>
    public void change_button_state(string displayName, bool new_val)
    {
        if (displayName == GP_left.displayName)
        {
            GP_left.IsPressed = new_val;
        }
        if (displayName == GP_up.displayName)
        {
            GP_up.IsPressed = new_val;
        }
        if (displayName == GP_down.displayName)
        {
            GP_down.IsPressed = new_val;
        }
        if (displayName == GP_right.displayName)
        {
            GP_right.IsPressed = new_val;
        }
        if (displayName == GP_gravity_left.displayName)
        {
            GP_gravity_left.IsPressed = new_val;
        }
        if (displayName == GP_gravity_up.displayName)
        {
            GP_gravity_up.IsPressed = new_val;
        }
        if (displayName == GP_gravity_down.displayName)
        {
            GP_gravity_down.IsPressed = new_val;
        }
        if (displayName == GP_gravity_right.displayName)
        {
            GP_gravity_right.IsPressed = new_val;
        }
        if (displayName == GP_jump.displayName)
        {
            GP_jump.IsPressed = new_val;
        }
        if (displayName == GP_crouch.displayName)
        {
            GP_crouch.IsPressed = new_val;
        }
        if (displayName == GP_pause.displayName)
        {
            GP_pause.IsPressed = new_val;
        }
        if (displayName == GP_Next.displayName)
        {
            GP_Next.IsPressed = new_val;
        }
        if (displayName == GP_Back.displayName)
        {
            GP_Back.IsPressed = new_val;
        }
        if (displayName == GP_Skip.displayName)
        {
            GP_Skip.IsPressed = new_val;
        }
        if (displayName == GP_selectBlock.displayName)
        {
            GP_selectBlock.IsPressed = new_val;
        }
        if (displayName == GP_DeSelectBlock.displayName)
        {
            GP_DeSelectBlock.IsPressed = new_val;
        }
        if (displayName == GP_BlockChangeUp.displayName)
        {
            GP_BlockChangeUp.IsPressed = new_val;
        }
        if (displayName == GP_BlockChangeDown.displayName)
        {
            GP_BlockChangeDown.IsPressed = new_val;
        }
        if (displayName == GP_BlockChangeLeft.displayName)
        {
            GP_BlockChangeLeft.IsPressed = new_val;
        }
        if (displayName == GP_BlockChangeRight.displayName)
        {
            GP_BlockChangeRight.IsPressed = new_val;
        }
        if (displayName == GP_BlockAddY.displayName)
        {
            GP_BlockAddY.IsPressed = new_val;
        }
        if (displayName == GP_BlockDelY.displayName)
        {
            GP_BlockDelY.IsPressed = new_val;
        }
        if (displayName == GP_BlockAddX.displayName)
        {
            GP_BlockAddX.IsPressed = new_val;
        }
        if (displayName == GP_BlockDelX.displayName)
        {
            GP_BlockDelX.IsPressed = new_val;
        }
    }

    public void get_key_state()
    {
        // GetKeyDown is true only in the frame the key was pressed. Calling this more than once in
        // a frame gives the same results, because Input keeps the frame's key state.
        left_down            = Input.GetKeyDown(left);
        up_down              = Input.GetKeyDown(up);
        down_down            = Input.GetKeyDown(down);
        right_down           = Input.GetKeyDown(right);
        gravity_left_down    = Input.GetKeyDown(gravity_left); 
        gravity_up_down      = Input.GetKeyDown(gravity_up);   
        gravity_down_down    = Input.GetKeyDown(gravity_down); 
        gravity_right_down   = Input.GetKeyDown(gravity_right);
        jump_down = Input.GetKeyDown(jump);
        crouch_down = Input.GetKeyDown(crouch);
        pause_down = Input.GetKeyDown(pause);
        Next_down = Input.GetKeyDown(Next);
        Back_down = Input.GetKeyDown(Back);
        Skip_down = Input.GetKeyDown(Skip);
        selectBlock_down = Input.GetKeyDown(selectBlock);
        DeSelectBlock_down = Input.GetKeyDown(DeSelectBlock);
        BlockChangeUp_down = Input.GetKeyDown(BlockChangeUp);
        BlockChangeDown_down = Input.GetKeyDown(BlockChangeDown);
        BlockChangeLeft_down = Input.GetKeyDown(BlockChangeLeft);
        BlockChangeRight_down = Input.GetKeyDown(BlockChangeRight);
        BlockAddY_down = Input.GetKeyDown(BlockAddY);
        BlockDelY_down = Input.GetKeyDown(BlockDelY);
        BlockAddX_down = Input.GetKeyDown(BlockAddX);
        BlockDelX_down = Input.GetKeyDown(BlockDelX);
    }
    /// <summary>
    /// Copies the current keyboard bindings into a KeyboardConfig and overwrites the file.
    /// </summary>
    public void SaveKeyControls()
    {
        KeyboardConfig data = new KeyboardConfig()
        {
            left = left,
            up = up,
            down = down,
            right = right,
            gravity_left = gravity_left,
            gravity_up = gravity_up,
            gravity_down = gravity_down,
            gravity_right = gravity_right,
            jump = jump,
            crouch = crouch,
            pause = pause,
            Next = Next,
            Back = Back,
            Skip = Skip,
            selectBlock = selectBlock,
            DeSelectBlock = DeSelectBlock,
            BlockChangeUp = BlockChangeUp,
            BlockChangeDown = BlockChangeDown,
            BlockChangeLeft = BlockChangeLeft,
            BlockChangeRight = BlockChangeRight,
            BlockAddY = BlockAddY,
            BlockDelY = BlockDelY,
            BlockAddX = BlockAddX,
            BlockDelX = BlockDelX,
        };
        // JsonUtility writes KeyCode enums as integers; true asks for indented output.
        File.WriteAllText(keyboardConfigPath, JsonUtility.ToJson(data, true));
    }

    /// <summary>
    /// The field names are the JSON keys. A key missing from an older file leaves that field at its
    /// default, 0, which is KeyCode.None.
    /// </summary>
    [Serializable] private class KeyboardConfig
    {
        public KeyCode left;
        public KeyCode up;
        public KeyCode down;
        public KeyCode right;
        public KeyCode gravity_left;
        public KeyCode gravity_up;
        public KeyCode gravity_down;
        public KeyCode gravity_right;
        public KeyCode jump;
        public KeyCode crouch;
        public KeyCode pause;
        public KeyCode Next;
        public KeyCode Back;
        public KeyCode Skip;
        public KeyCode selectBlock;
        public KeyCode DeSelectBlock;
        public KeyCode BlockChangeUp;
        public KeyCode BlockChangeDown;
        public KeyCode BlockChangeLeft;
        public KeyCode BlockChangeRight;
        public KeyCode BlockAddY;
        public KeyCode BlockDelY;
        public KeyCode BlockAddX;
        public KeyCode BlockDelX;
    }

    public void SaveGpControls()
    {
        // Stores whole ButtonState objects, so the JSON holds both displayName and whatever
        // IsPressed was at save time.
        ControllerConfig data = new ControllerConfig()
        {
            GP_left = GP_left,
            GP_up = GP_up,
            GP_down = GP_down,
            GP_right = GP_right,
            GP_gravity_left = GP_gravity_left,
            GP_gravity_up = GP_gravity_up,
            GP_gravity_down = GP_gravity_down,
            GP_gravity_right = GP_gravity_right,
            GP_jump = GP_jump,
            GP_crouch = GP_crouch,
            GP_pause = GP_pause,
            GP_Next = GP_Next,
            GP_Back = GP_Back,
            GP_Skip = GP_Skip,
            GP_selectBlock = GP_selectBlock,
            GP_DeSelectBlock = GP_DeSelectBlock,
            GP_BlockChangeUp = GP_BlockChangeUp,
            GP_BlockChangeDown = GP_BlockChangeDown,
            GP_BlockChangeLeft = GP_BlockChangeLeft,
            GP_BlockChangeRight = GP_BlockChangeRight,
            GP_BlockAddY = GP_BlockAddY,
            GP_BlockDelY = GP_BlockDelY,
            GP_BlockAddX = GP_BlockAddX,
            GP_BlockDelX = GP_BlockDelX,
        };
        File.WriteAllText(controllerConfigPath, JsonUtility.ToJson(data, true));
    }

    [Serializable] private class ControllerConfig
    {
        public ButtonState GP_left;
        public ButtonState GP_up;
        public ButtonState GP_down;
        public ButtonState GP_right;
        public ButtonState GP_gravity_left;
        public ButtonState GP_gravity_up;
        public ButtonState GP_gravity_down;
        public ButtonState GP_gravity_right;
        public ButtonState GP_jump;
        public ButtonState GP_crouch;
        public ButtonState GP_pause;
        public ButtonState GP_Next;
        public ButtonState GP_Back;
        public ButtonState GP_Skip;
        public ButtonState GP_selectBlock;
        public ButtonState GP_DeSelectBlock;
        public ButtonState GP_BlockChangeUp;
        public ButtonState GP_BlockChangeDown;
        public ButtonState GP_BlockChangeLeft;
        public ButtonState GP_BlockChangeRight;
        public ButtonState GP_BlockAddY;
        public ButtonState GP_BlockDelY;
        public ButtonState GP_BlockAddX;
        public ButtonState GP_BlockDelX;
    }

    public void LoadControls()
    {
        // Loads the keyboard file if present; otherwise saves the field defaults, so a later Start
        // finds a file.
        if (File.Exists(keyboardConfigPath))
        {
            var json = File.ReadAllText(keyboardConfigPath);
            var data = JsonUtility.FromJson<KeyboardConfig>(json);

            left = data.left;
            up = data.up;
            down = data.down;
            right = data.right;
            gravity_left = data.gravity_left;
            gravity_up = data.gravity_up;
            gravity_down = data.gravity_down;
            gravity_right = data.gravity_right;
            jump = data.jump;
            crouch = data.crouch;
            pause = data.pause;
            Next = data.Next;
            Back = data.Back;
            Skip = data.Skip;
            selectBlock = data.selectBlock;
            DeSelectBlock = data.DeSelectBlock;
            BlockChangeUp = data.BlockChangeUp;
            BlockChangeDown = data.BlockChangeDown;
            BlockChangeLeft = data.BlockChangeLeft;
            BlockChangeRight = data.BlockChangeRight;
            BlockAddY = data.BlockAddY;
            BlockDelY = data.BlockDelY;
            BlockAddX = data.BlockAddX;
            BlockDelX = data.BlockDelX;
        }
        else { SaveKeyControls(); }
        if (File.Exists(controllerConfigPath))
        {
            var json = File.ReadAllText(controllerConfigPath);
            // The loaded ButtonState instances replace the ones built by the field initializers,
            // IsPressed included.
            var data = JsonUtility.FromJson<ControllerConfig>(json);

            GP_left = data.GP_left;
            GP_up = data.GP_up;
            GP_down = data.GP_down;
            GP_right = data.GP_right;
            GP_gravity_left = data.GP_gravity_left;
            GP_gravity_up = data.GP_gravity_up;
            GP_gravity_down = data.GP_gravity_down;
            GP_gravity_right = data.GP_gravity_right;
            GP_jump = data.GP_jump;
            GP_crouch = data.GP_crouch;
            GP_pause = data.GP_pause;
            GP_Next = data.GP_Next;
            GP_Back = data.GP_Back;
            GP_Skip = data.GP_Skip;
            GP_selectBlock = data.GP_selectBlock;
            GP_DeSelectBlock = data.GP_DeSelectBlock;
            GP_BlockChangeUp = data.GP_BlockChangeUp;
            GP_BlockChangeDown = data.GP_BlockChangeDown;
            GP_BlockChangeLeft = data.GP_BlockChangeLeft;
            GP_BlockChangeRight = data.GP_BlockChangeRight;
            GP_BlockAddY = data.GP_BlockAddY;
            GP_BlockDelY = data.GP_BlockDelY;
            GP_BlockAddX = data.GP_BlockAddX;
            GP_BlockDelX = data.GP_BlockDelX;
        }
        else { StartCoroutine(waitForController()); }
    }
    private IEnumerator waitForController()
    {
        // Suspends until at least one gamepad is connected; with none connected it waits for as
        // long as the object lives.
        yield return new WaitUntil(() => Gamepad.all.Count > 0);
        // For a pad reporting this display name, the face buttons and Start are renamed to the
        // names listed below before the defaults are saved.
        if (Gamepad.current.displayName == "Steam Virtual Gamepad")
        {
            GP_jump.displayName = "Button South";
            GP_selectBlock.displayName = "Button South";
            GP_DeSelectBlock.displayName = "Button East";
            GP_pause.displayName = "Start";
            GP_Next.displayName = "Button South";
            GP_Back.displayName = "Button East";
            GP_Skip.displayName = "Button West";
        }
        SaveGpControls();
    }

    private IEnumerator RepeatWhileHeld(ButtonState buttonState)
    {
        // Repeats the check GetGpButtonState makes, so a second start for the same name ends at
        // once.
        if (activeCoroutines.Contains(buttonState.displayName))
            yield break;

        activeCoroutines.Add(buttonState.displayName);

        // The wait halves after each repeat: 1, 0.5, 0.25, 0.125, 0.0625 s, then stays at the 0.05
        // s floor from the sixth repeat on.
        float delay = 1f;

        // With no gamepad connected the button counts as released.
        Func<bool> held = () => Gamepad.current != null && Gamepad.current.allControls
            .OfType<ButtonControl>()
            .Any(control => control.displayName == buttonState.displayName && control.isPressed);

        // Loops until the button is no longer held. Each pass that survives sets one more press
        // for GetGpButtonState to return.
        while (true)
        {
            // The button must be held both at the start and at the end of the interval, so a
            // release during the wait gives no press.
            bool stillPressed = held();

            yield return new WaitForSeconds(delay);

            // Both samples must be true. A release and re-press inside the wait still passes,
            // because only the two endpoints are checked.
            if (!stillPressed || !held())
            {
                // Removing the name lets the next GetGpButtonState call start a fresh coroutine
                // with the delay back at 1 s.
                buttonState.IsPressed = false;
                activeCoroutines.Remove(buttonState.displayName);
                yield break;
            }

            buttonState.IsPressed = true;

            // Halving shortens each gap, so holding a button gives presses that come faster and
            // faster down to about 20 per second.
            delay = Mathf.Max(0.05f, delay / 2);
        }
    }
}
