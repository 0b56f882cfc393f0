// Stand-in for the Input System: a keyboard and a mouse whose controls take their state through
// InputState.Change; each frame's update works out what was pressed or released since the last one.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        internal abstract void Update();
    }

    public class InputControl<TValue> : InputControl where TValue : struct
    {
        internal TValue state;
        private TValue value;
        public TValue ReadValue() => value;
        internal override void Update()
        {
            OnUpdate(value, state);
            value = state;
        }
        protected virtual void OnUpdate(TValue previous, TValue next) { }
    }

    public abstract class InputDevice
    {
        internal readonly List<InputControl> controls = new();
        protected T Add<T>(T control) where T : InputControl
        {
            controls.Add(control);
            return control;
        }
    }

    public class Keyboard : InputDevice
    {
        /// <summary>
        /// Never null here, since a fresh keyboard is created up front; in Unity this is null until
        /// a keyboard device exists.
        /// </summary>
        public static Keyboard current { get; internal set; } = new();
        public ButtonControl wKey { get; }
        public ButtonControl aKey { get; }
        public ButtonControl sKey { get; }
        public ButtonControl dKey { get; }
        public ButtonControl spaceKey { get; }
        public ButtonControl escapeKey { get; }
        public ButtonControl digit1Key { get; }
        public ButtonControl digit2Key { get; }
        public ButtonControl digit3Key { get; }
        public ButtonControl digit4Key { get; }

        /// <summary>
        /// Only these ten keys exist, unlike Unity's Keyboard, which has a control for every key.
        /// </summary>
        public Keyboard()
        {
            (wKey, aKey, sKey, dKey, spaceKey) = (Add(new ButtonControl()), Add(new ButtonControl()), Add(new ButtonControl()), Add(new ButtonControl()), Add(new ButtonControl()));
            (escapeKey, digit1Key, digit2Key, digit3Key, digit4Key) = (Add(new ButtonControl()), Add(new ButtonControl()), Add(new ButtonControl()), Add(new ButtonControl()), Add(new ButtonControl()));
        }
    }

    public class Mouse : InputDevice
    {
        public static Mouse current { get; internal set; } = new();
        public Vector2Control position { get; }
        public ButtonControl leftButton { get; }
        public Mouse() => (position, leftButton) = (Add(new Vector2Control()), Add(new ButtonControl()));
    }

    public static class InputSystem
    {
        public static event Action onAfterUpdate;

        internal static void Update()
        {
            foreach (InputControl control in Keyboard.current.controls) control.Update();
            foreach (InputControl control in Mouse.current.controls) control.Update();
            onAfterUpdate?.Invoke();
        }

        internal static void Reset()
        {
            onAfterUpdate = null;
            Keyboard.current = new Keyboard();
            Mouse.current = new Mouse();
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : InputControl<float>
    {
        public bool isPressed => ReadValue() >= 0.5f;
        public bool wasPressedThisFrame { get; private set; }
        public bool wasReleasedThisFrame { get; private set; }
        protected override void OnUpdate(float previous, float next)
        {
            wasPressedThisFrame = previous < 0.5f && next >= 0.5f;
            wasReleasedThisFrame = previous >= 0.5f && next < 0.5f;
        }
    }

    public class Vector2Control : InputControl<Vector2> { }
}

namespace UnityEngine.InputSystem.LowLevel
{
    public static class InputState
    {
        /// <summary>
        /// Here the state waits in the control until InputSystem.Update copies it to ReadValue;
        /// Unity applies the change at once.
        /// </summary>
        public static void Change<TValue>(InputControl<TValue> control, TValue state) where TValue : struct => control.state = state;
    }
}

namespace UnityEngine.InputSystem.XInput
{
    internal static class NamespaceOnly { }
}
