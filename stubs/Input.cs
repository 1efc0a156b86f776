// Stand-in for the engine's legacy Input class and KeyCode, and for its Input System package
// (InputSystem.devices, Gamepad, ButtonControl). The host says which keys and buttons are held in
// each frame. Own code, written from the scripts' calls.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Space, LeftShift, Escape, UpArrow, DownArrow, LeftArrow, RightArrow
    }

    public static class Input
    {
        // what the host holds down this frame
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> previous = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);

        // held now, and not in the previous frame
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !previous.Contains(key);

        // -1, 0 or 1 from A/D or the side arrows, and W/S or the up and down arrows
        public static float GetAxis(string axisName) => axisName == "Horizontal"
            ? Axis(KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow)
            : Axis(KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow);

        static float Axis(KeyCode plus, KeyCode plus2, KeyCode minus, KeyCode minus2) =>
            (GetKey(plus) || GetKey(plus2) ? 1f : 0f) - (GetKey(minus) || GetKey(minus2) ? 1f : 0f);
    }
}

namespace UnityEngine.InputSystem
{
    public class InputDevice
    {
        public string displayName;
        public InputDevice(string displayName) { this.displayName = displayName; }
    }

    public static class InputSystem
    {
        // the keyboard is always there; the host adds gamepads
        public static readonly List<InputDevice> devices = new List<InputDevice> { new InputDevice("Keyboard") };
    }

    // its buttons are known by display name and made when the host first presses one
    public class Gamepad : InputDevice
    {
        readonly Dictionary<string, ButtonControl> buttons = new Dictionary<string, ButtonControl>();

        public Gamepad(string displayName) : base(displayName) { }

        // the gamepad added last
        public static Gamepad current => InputSystem.devices.OfType<Gamepad>().LastOrDefault();

        public static List<Gamepad> all => InputSystem.devices.OfType<Gamepad>().ToList();

        public IEnumerable<ButtonControl> allControls => buttons.Values;

        // these buttons are held this frame, the rest are not
        public void Hold(ICollection<string> names)
        {
            foreach (string name in names.Where(n => !buttons.ContainsKey(n)))
            {
                buttons[name] = new ButtonControl { displayName = name };
            }
            foreach (ButtonControl button in buttons.Values)
            {
                button.isPressed = names.Contains(button.displayName);
            }
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        public string displayName;
        public bool isPressed;
    }
}
