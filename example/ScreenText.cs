/*
 * Renders what a player would see as plain text lines. It covers the shared game state, visible
 * HUD text and dialogs, the local player's own HUD, the camera, other players, the objects in the
 * world and the settings panel. Visibility goes through Shown, so text on an inactive object or
 * under a disabled canvas is left out. The local player's HUD parts are private component fields,
 * read by their serialized names through Wiring.Peek. Session calls Write for the "show" command
 * and uses LocalPlayer to find the start button.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cinemachine;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

/// <summary>What the screen shows, as text.</summary>
public static class ScreenText
{
    /// <summary>
    /// The local player is the first WizardPlayer this process owns; the result is null when none
    /// is owned, as on a dedicated server.
    /// </summary>
    public static WizardPlayer LocalPlayer() => Object.FindObjectsByType<WizardPlayer>(FindObjectsSortMode.None).FirstOrDefault(p => p.IsOwner);

    /// <summary>Active, with every canvas above it enabled.</summary>
    public static bool Shown(Behaviour ui) =>
        ui != null && ui.enabled && ui.gameObject.activeInHierarchy && ui.GetComponentInParent<Canvas>() is var canvas && (canvas == null || canvas.enabled);

    public static void Write(WizardRaceScene scene, TextWriter output)
    {
        GameStateManager game = scene.GameStateManager;
        output.WriteLine($"state: {game.gameState.Value}");
        // This line appears only when the process is not a client, that is, when it runs as a
        // dedicated server rather than a host.
        if (!NetworkManager.Singleton.IsClient)
            output.WriteLine($"dedicated server: countdown {game.DedicatedServerCountdownTimer.Value:F1}, clients {NetworkManager.Singleton.ConnectedClientsList.Count}");
        if (Shown(scene.StatusText)) output.WriteLine($"status: {scene.StatusText.text}");
        foreach (TMP_Text dialog in scene.Dialogs.Where(Shown)) output.WriteLine($"dialog: {dialog.text}");
        // The spectator HUD is judged by activeInHierarchy alone. Its buttons are listed only when
        // Shown, for example "[LastPlayerButton] [NextPlayerButton]" when both are enabled.
        if (scene.SpectatorHUD.gameObject.activeInHierarchy)
        {
            string buttons = string.Join(" ", new[] { scene.LastButton, scene.NextButton }.Where(Shown).Select(b => $"[{b.name}]"));
            output.WriteLine($"spectator: {scene.SpectatorHUD.primaryText.text} / {scene.SpectatorHUD.secondaryText.text} {buttons}");
        }

        // When there is no local player the player block is skipped, and every WizardPlayer is
        // then listed below as another player.
        WizardPlayer local = LocalPlayer();
        if (local != null) WritePlayer(local, output);

        // The highest-priority virtual camera is reported as the one the view comes from. Each
        // player prefab's camera follows the player root, so the followed object carries the
        // WizardPlayer whose name is printed.
        CinemachineVirtualCamera live = Object.FindObjectsByType<CinemachineVirtualCamera>(FindObjectsSortMode.None).OrderByDescending(c => c.Priority).FirstOrDefault();
        if (live != null) output.WriteLine($"camera: on {live.Follow.GetComponent<WizardPlayer>().PlayerName.Value} (priority {live.Priority})");
        foreach (WizardPlayer other in Object.FindObjectsByType<WizardPlayer>(FindObjectsSortMode.None).Where(p => p != local))
            output.WriteLine($"player: {other.PlayerName.Value} (client {other.OwnerClientId}) at {other.transform.position}, health {other.Health.CurrentHealth.Value}, coins {other.Wallet.TotalCoins.Value}");

        // Entries are grouped in a fixed order: coins, spell pickups, keys, thieves, then logs,
        // each with its world position. An empty world prints "world: " with nothing after it.
        var things = new List<string>();
        things.AddRange(Object.FindObjectsByType<Coin>(FindObjectsSortMode.None).Select(c => $"coin {c.transform.position}"));
        things.AddRange(Object.FindObjectsByType<CollectableSpell>(FindObjectsSortMode.None).Select(s => $"spell {s.SpellIndexInLists} {s.transform.position}"));
        things.AddRange(Object.FindObjectsByType<HouseKeys>(FindObjectsSortMode.None).Select(k => $"keys {k.transform.position}"));
        things.AddRange(Object.FindObjectsByType<ThiefAI>(FindObjectsSortMode.None).Select(t => $"thief {t.transform.position}"));
        things.AddRange(Object.FindObjectsByType<MoveTowardsPositions>(FindObjectsSortMode.None).Select(l => $"log {l.transform.position}"));
        output.WriteLine($"world: {string.Join(", ", things)}");
        output.WriteLine($"volume: master {scene.MasterText.text}, music {scene.MusicText.text}, sfx {scene.SfxText.text}; screen {Screen.width}x{Screen.height}");
    }

    /// <summary>
    /// Everything here is read from the player's UI components rather than from game state, so the
    /// lines show what is drawn, such as the label text and the health bar's fill.
    /// </summary>
    private static void WritePlayer(WizardPlayer player, TextWriter output)
    {
        TMP_Text label = Wiring.Peek<TMP_Text>(player.GetComponent<PlayerNameDisplay>(), "playerNameText");
        Image healthBar = Wiring.Peek<Image>(player.GetComponent<HealthDisplay>(), "healthBarImage");
        output.WriteLine($"you: {label.text} (client {player.OwnerClientId}) at {player.transform.position} facing {player.transform.eulerAngles.y:F0}, " +
                         $"health bar {healthBar.fillAmount:F2}, coins {player.Wallet.TotalCoins.Value}");
        Button start = Wiring.Peek<Button>(player.GetComponent<PlayerCanvas>(), "startGameButton");
        if (Shown(start)) output.WriteLine("[Start] button shown");

        Transform bar = Wiring.Peek<Transform>(player.GetComponent<UISpellSelector>(), "SpellSelectionEntityHolder");
        // Slots are built lazily and only read when the player canvas is shown. A trailing "*"
        // marks the slot whose selected indicator is active, for example "[2:FireballIcon*]".
        IEnumerable<string> slots = Enumerable.Range(0, bar.childCount).Select(i => bar.GetChild(i).GetComponent<SpellItemDisplay>())
            .Select(s => $"[{s.keyBindText.text}:{s.spellImage.sprite?.name}{(s.SpellSelectedIndicator.activeSelf ? "*" : "")}]");
        if (Shown(Wiring.Peek<Canvas>(player, "playerCanvas"))) output.WriteLine($"spells: {string.Join(" ", slots)}");

        PlayerSpellInventory inventory = player.GetComponent<PlayerSpellInventory>();
        Image hand = Wiring.Peek<Image>(inventory, "spellOnHandImage");
        output.WriteLine($"hand: {(Shown(hand) ? hand.sprite?.name : "empty")}");

        PlayerAiming aiming = player.GetComponent<PlayerAiming>();
        Image star = Wiring.Peek<Image>(aiming, "reloadStarImage");
        // IsReloaded is checked first. Otherwise the star's fill is shown while the star is
        // visible, and failing both, a hint for how to reload is printed.
        output.WriteLine($"reload: {(aiming.IsReloaded ? "reloaded" : Shown(star) ? $"star {star.fillAmount:F2}" : "stroke the mouse down then up")}; cursor {Cursor.currentTexture?.name}");
    }
}
