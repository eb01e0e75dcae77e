// Stand-in for the Input System's InputActionAsset, InputAction, InputControl and InputDevice: the asset holds named
// actions (AddAction, not an Input System call, stands in for the asset's editor); an action reads the device state
// that Engine.SetAction / Engine.SetValue give the current frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject
    {
        private readonly List<InputAction> actions = new List<InputAction>();

        public InputAction AddAction(string name)
        {
            var action = new InputAction(name);
            actions.Add(action);
            return action;
        }

        public InputAction this[string actionNameOrId]
        {
            get
            {
                foreach (InputAction a in actions)
                    if (string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase)) return a;
                throw new KeyNotFoundException("Cannot find action '" + actionNameOrId + "' in '" + name + "'");
            }
        }
    }

    public class InputAction
    {
        private static readonly InputDevice mouse = new InputDevice("Mouse");
        private static readonly InputDevice keyboard = new InputDevice("Keyboard");

        public InputAction(string name = null)
        {
            this.name = name;
        }

        public string name { get; }

        public bool WasPressedThisFrame() => Engine.WasPressed(name);
        public bool WasReleasedThisFrame() => Engine.WasReleased(name);
        public bool IsPressed() => Engine.IsDown(name);

        // A Vector2 action gives its value; a float, the button state (1 or 0) or the value's length.
        public TValue ReadValue<TValue>() where TValue : struct
        {
            Vector2 v = Engine.ValueOf(name);
            if (typeof(TValue) == typeof(Vector2)) return (TValue)(object)v;
            if (typeof(TValue) == typeof(float)) return (TValue)(object)(Engine.IsDown(name) ? 1f : v.magnitude);
            return default;
        }

        /// <summary>The control driving the action: the mouse for Look, the keyboard otherwise.</summary>
        public InputControl activeControl => string.Equals(name, "Look", StringComparison.OrdinalIgnoreCase) ? mouse : keyboard;
    }

    public class InputControl
    {
        internal InputControl(string name)
        {
            this.name = name;
        }

        public string name { get; }
        public virtual InputDevice device => null;
    }

    public class InputDevice : InputControl
    {
        internal InputDevice(string name) : base(name) { }

        public override InputDevice device => this;
    }
}
