using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

/// <summary>
/// The asset the player's components share for their input: after every Input System update it
/// turns keyboard and mouse state into events and the aim position.
/// </summary>
[CreateAssetMenu(fileName = "NewInputReader", menuName = "Input Reader")]
public class InputReader : ScriptableObject
{
    /// <summary>
    /// x is the strafe axis (A/D) and z the forward axis (S/W); raised when the keys held change.
    /// </summary>
    public event Action<Vector3> MoveEvent;
    public event Action JumpEvent;
    /// <summary>
    /// Each Escape press flips the menu; the value is whether it is now toggled on.
    /// </summary>
    public event Action<bool> EscapeEvent;
    /// <summary>
    /// The slot of the number key pressed: key 1 gives 0, key 4 gives 3.
    /// </summary>
    public event Action<int> NumberPressedEvent;
    /// <summary>
    /// True when the left button is pressed, false when it is released.
    /// </summary>
    public event Action<bool> PrimaryFireEvent;

    public Vector2 AimPosition { get; private set; }

    private Vector3 previousMovement;
    private bool isEscapeToggled;

    private void OnEnable()
    {
        InputSystem.onAfterUpdate += ReadInput;
    }

    private void OnDisable()
    {
        InputSystem.onAfterUpdate -= ReadInput;
    }

    private void ReadInput()
    {
        Keyboard keyboard = Keyboard.current;
        Mouse mouse = Mouse.current;

        Vector3 movement = new Vector3(Axis(keyboard.aKey, keyboard.dKey), 0f, Axis(keyboard.sKey, keyboard.wKey));
        if (movement != previousMovement)
        {
            previousMovement = movement;
            MoveEvent?.Invoke(movement);
        }

        if (keyboard.spaceKey.wasPressedThisFrame)
        {
            JumpEvent?.Invoke();
        }

        if (keyboard.escapeKey.wasPressedThisFrame)
        {
            isEscapeToggled = !isEscapeToggled;
            EscapeEvent?.Invoke(isEscapeToggled);
        }

        ButtonControl[] numberKeys = { keyboard.digit1Key, keyboard.digit2Key, keyboard.digit3Key, keyboard.digit4Key };
        for (int i = 0; i < numberKeys.Length; i++)
        {
            if (numberKeys[i].wasPressedThisFrame)
            {
                NumberPressedEvent?.Invoke(i);
            }
        }

        if (mouse.leftButton.wasPressedThisFrame)
        {
            PrimaryFireEvent?.Invoke(true);
        }
        if (mouse.leftButton.wasReleasedThisFrame)
        {
            PrimaryFireEvent?.Invoke(false);
        }

        // The same pointer that Input.mousePosition reads.
        AimPosition = mouse.position.ReadValue();
    }

    private static float Axis(ButtonControl negative, ButtonControl positive)
    {
        return (positive.isPressed ? 1f : 0f) - (negative.isPressed ? 1f : 0f);
    }
}
