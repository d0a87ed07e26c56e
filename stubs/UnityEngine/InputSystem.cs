// Stand-in for Unity's Input System package; not the real package. There are no devices: the host
// presses actions and the mouse through the stand-in-only Press/Hold/Release members.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        public static InputActionAsset actions { get; set; }
    }

    public class InputActionAsset : ScriptableObject
    {
        private readonly List<InputAction> _actions = new List<InputAction>();

        /// <summary>Reads the actions of every map in an .inputactions file.</summary>
        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            using JsonDocument doc = JsonDocument.Parse(json);
            foreach (JsonElement map in doc.RootElement.GetProperty("maps").EnumerateArray())
                foreach (JsonElement action in map.GetProperty("actions").EnumerateArray())
                    asset._actions.Add(new InputAction(action.GetProperty("name").GetString()));
            return asset;
        }

        public InputAction FindAction(string actionNameOrId) => _actions.Find(a => a.name == actionNameOrId);
    }

    public class InputAction
    {
        private float _value;

        public InputAction(string name = null) { this.name = name; }

        public string name { get; }
        public bool enabled { get; private set; }
        public event Action<CallbackContext> performed;

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;
        public TValue ReadValue<TValue>() where TValue : struct => (TValue)(object)(enabled ? _value : 0f);

        /// <summary>Stand-in only: a press and release of the bound control; performed fires while enabled.</summary>
        public void Press()
        {
            if (enabled) performed?.Invoke(new CallbackContext());
        }

        /// <summary>Stand-in only: holds the control at a value (1 pressed, 0 released).</summary>
        public void Hold(float value) => _value = value;

        public struct CallbackContext { }
    }

    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }

        public static InputActionReference Create(InputAction action)
        {
            var reference = CreateInstance<InputActionReference>();
            reference.action = action;
            return reference;
        }
    }

    public class Mouse
    {
        public static Mouse current { get; internal set; } = new Mouse();
        public ButtonControl leftButton { get; } = new ButtonControl();
    }

    public class ButtonControl
    {
        private int _pressFrame = -1;
        public bool isPressed { get; private set; }
        public bool wasPressedThisFrame => _pressFrame == Time.frameCount;

        /// <summary>Stand-in only: the press is seen in the next frame.</summary>
        public void Press()
        {
            isPressed = true;
            _pressFrame = Time.frameCount + 1;
        }

        /// <summary>Stand-in only.</summary>
        public void Release() => isPressed = false;
    }
}
