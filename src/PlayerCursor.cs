/*
 * Sets the owner's hardware cursor every frame from PlayerAiming state and the escape toggle,
 * while other instances never touch the cursor. The order of checks sets priority: the wand while
 * the escape menu is open, then the left or right edge arrows, then the red crosshair once a
 * reload is ready, and the plain crosshair otherwise.
 */
using Unity.Netcode;
using UnityEngine;

public class PlayerCursor : NetworkBehaviour
{
    [SerializeField] private Texture2D wandCursor;
    [SerializeField] private Texture2D CrosshairCursor;
    [SerializeField] private Texture2D redCrosshairCursor;
    [SerializeField] private Texture2D leftArrowCursor;
    [SerializeField] private Texture2D rightArrowCursor;

    [SerializeField] private InputReader inputReader;
    [SerializeField] private PlayerAiming playerAiming;
    public override void OnNetworkSpawn()
    {
        if (!IsOwner) { return; }

        inputReader.EscapeEvent += HandleEscape;
        // Starts with the crosshair, its hotspot at the texture center; integer division means a
        // 33 px wide texture gives an x hotspot of 16.
        Cursor.SetCursor(CrosshairCursor, new Vector2(CrosshairCursor.width / 2, CrosshairCursor.height / 2), CursorMode.Auto);
    }
    public override void OnNetworkDespawn()
    {
        if (!IsOwner) { return; }

        inputReader.EscapeEvent -= HandleEscape;
    }
    private void Update()
    {
        if (!IsOwner) { return; }

        UpdateCursor();

    }

    private bool isEscapeToggled;
    private void HandleEscape(bool isToggled)
    {
        isEscapeToggled = isToggled;
    }

    private void UpdateCursor()
    {
        if (isEscapeToggled)
        {
            // The wand's hotspot sits at 25% of its width and 30% of its height rather than the
            // center.
            Cursor.SetCursor(wandCursor, new Vector2(wandCursor.width * .25f, wandCursor.height * .3f), CursorMode.Auto);
        }
        else if (playerAiming.isRotatingLeft)
        {
            Cursor.SetCursor(leftArrowCursor, new Vector2(leftArrowCursor.width / 2, leftArrowCursor.height / 2), CursorMode.Auto);
        }
        else if (playerAiming.isRotatingRight)
        {
            Cursor.SetCursor(rightArrowCursor, new Vector2(rightArrowCursor.width / 2, rightArrowCursor.height / 2), CursorMode.Auto);
        }
        else if (playerAiming.IsReloaded)
        {
            Cursor.SetCursor(redCrosshairCursor, new Vector2(redCrosshairCursor.width / 2, redCrosshairCursor.height / 2), CursorMode.Auto);
        }
        else
        {
            Cursor.SetCursor(CrosshairCursor, new Vector2(CrosshairCursor.width / 2, CrosshairCursor.height / 2), CursorMode.Auto);
        }
    }
}
