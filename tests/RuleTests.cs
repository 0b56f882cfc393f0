/*
 * Rule tests check individual mechanics through the same Game harness: reload timing, jumps,
 * inventory limits and selection, spell damage and knock-back, the thief, the turret, respawn
 * rules, and the state checks on collect calls. Some tests call private server RPCs through
 * reflection, or instantiate prefabs and spawn them directly, to reach cases that normal input
 * can't. Times passed to Run are chosen to fall just before or just after the thresholds being
 * checked.
 */
using System.Linq;
using System.Reflection;
using Unity.Netcode;
using UnityEngine;
using Xunit;

public class AimingAndMovementRules
{
    [Fact]
    public void ReloadCooldownFillsTheStarAndASlowUpstrokeCancels()
    {
        using var game = new Game();
        PlayerAiming aiming = game.Local.GetComponent<PlayerAiming>();
        UnityEngine.UI.Image star = Game.Field<UnityEngine.UI.Image>(aiming, "reloadStarImage");
        game.Run(0.4f);
        // After 0.4 s the reload star is about a third full, checked to one decimal place.
        Assert.Equal(0.33f, star.fillAmount, 1);

        game.Run(1.2f);
        // A downstroke and upstroke with no final downstroke. After 1.1 s the reload is cancelled,
        // and the star is shown again and almost empty.
        game.Do("mouse 960 800", "mouse 960 500");
        game.Run(1.1f);
        Assert.Contains("[sound] ReloadCancelledSound", game.Output.ToString());
        Assert.False(aiming.IsReloaded);
        Assert.True(star.gameObject.activeSelf);
        Assert.InRange(star.fillAmount, 0f, 0.1f);
    }

    [Fact]
    public void AnUpstrokeOverAThirdOfASecondPlaysTheSlowerClip()
    {
        using var game = new Game();
        game.Run(1.6f);
        // The upstroke starts here, and the final downstroke comes after 0.2 + 0.2 = 0.4 s. That
        // is more than a third of a second, so the slower ReloadUpSound clip plays instead of the
        // faster one.
        game.Do("mouse 960 800", "mouse 960 500");
        game.Run(0.2f);
        game.Do("mouse 960 650");
        game.Run(0.2f);
        game.Do("mouse 960 800");
        Assert.True(game.Local.GetComponent<PlayerAiming>().IsReloaded);
        Assert.Contains("[sound] ReloadUpSound", game.Output.ToString());
    }

    [Fact]
    public void OneMidAirJumpIsRestoredOnLanding()
    {
        using var game = new Game();
        // Ground jump, then a mid-air jump 0.2 s later. The third jump, 0.1 s after that, is
        // refused, so only two jump sounds play.
        game.Do("jump");
        game.Run(0.2f);
        game.Do("jump");
        game.Run(0.1f);
        game.Do("jump");
        Assert.Equal(2, game.Count("[sound] JumpSound"));
        game.Run(2f);
        // After 2 s the player has landed, the mid-air jump is restored, and a new jump plays the
        // third sound.
        game.Do("jump");
        Assert.Equal(3, game.Count("[sound] JumpSound"));
    }

    [Fact]
    public void MovingToTheStartTakesAFreeSpot()
    {
        using var game = new Game();
        game.Do("join Bob");
        // The joined player occupies (100, 100, 100), so the host is placed 2 units higher at
        // (100, 102, 100).
        game.Put(game.Player(1), new Vector3(100, 100, 100));
        game.Local.playerMovement.MovePlayerToStartPosition();
        Assert.Equal(new Vector3(100, 102, 100).ToString(), game.Local.transform.position.ToString());
    }
}

public class SpellRules
{
    private static PlayerSpellInventory Inventory(Game game) => game.Local.GetComponent<PlayerSpellInventory>();

    [Fact]
    public void TheInventoryHoldsFourAndRefusesAHeldSpell()
    {
        using var game = new Game();
        PlayerSpellInventory inventory = Inventory(game);
        inventory.AddSpellToInventory(1);
        inventory.AddSpellToInventory(1);
        // Adding spell 1 a second time logs the already-held message once.
        Assert.Equal(1, game.Count("El hechizo 1 ya está en el inventario."));
        inventory.AddSpellToInventory(2);
        inventory.AddSpellToInventory(3);
        // The second add of 3 comes with four spells held (0–3). It logs no already-held message,
        // and only three collect sounds play, one for each successful add.
        inventory.AddSpellToInventory(3);
        Assert.Equal(new[] { 0, 1, 2, 3 }, inventory.SpellsInPossesion.Select(s => s.SpellIndexInLists));
        Assert.Equal(0, game.Count("El hechizo 3 ya está"));
        Assert.Equal(3, game.Count("[sound] SpellCollectedSound"));
    }

    [Fact]
    public void TheServerSelectsOnlyHeldSpellsAndRemovalFallsBackToSpellZero()
    {
        using var game = new Game();
        PlayerSpellInventory inventory = Inventory(game);
        inventory.AddSpellToInventory(2);
        // Key 3 with only two spells held is refused locally and logs "fuera de rango".
        game.Do("key 3");
        Assert.Contains("fuera de rango", game.Output.ToString());
        // Calls the private server RPC directly with index 3. The spell is not held, so the server
        // keeps the selection at 0.
        typeof(PlayerSpellInventory).GetMethod("UpdateSelectedSpellServerRpc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(inventory, new object[] { 3 });
        Assert.Equal(0, inventory.SpellIndexInListsSelected.Value);
        game.Do("key 2");
        Assert.Equal(2, inventory.SpellIndexInListsSelected.Value);

        // Removing the selected spell puts the selection back on spell 0, leaving one spell.
        inventory.RemoveSpellFromInventory(2);
        Assert.Equal(0, inventory.SpellIndexInListsSelected.Value);
        Assert.Single(inventory.SpellsInPossesion);
    }

    [Fact]
    public void TheSpellBarReusesAndRemovesSlotsAndRefusesAnIndexOutOfRange()
    {
        using var game = new Game();
        PlayerSpellInventory inventory = Inventory(game);
        Transform bar = Game.Field<Transform>(game.Local.GetComponent<UISpellSelector>(), "SpellSelectionEntityHolder");
        Transform first = bar.GetChild(0);
        inventory.AddSpellToInventory(1);
        inventory.AddSpellToInventory(3);
        game.Run(0.05f);
        // The first bar slot keeps the same Transform after adds, so existing entries are reused
        // rather than rebuilt.
        Assert.Same(first, bar.GetChild(0));
        Assert.Contains("spells: [1:GreenFlameIcon*] [2:FireballIcon] [3:ThiefBaneIcon]", game.Show());

        inventory.RemoveSpellFromInventory(1);
        game.Run(0.05f);
        // Removing spell 1 drops its slot. The newline check shows no third entry remains.
        Assert.Contains("spells: [1:GreenFlameIcon*] [2:ThiefBaneIcon]\n", game.Show().Replace("\r", ""));

        // Setting the selection to a spell that isn't held makes the bar log an index of -1.
        inventory.SpellIndexInListsSelected.Value = 2;
        Assert.Contains("Selected index out of range: -1", game.Output.ToString());
    }

    [Fact]
    public void NoCastWhileStartingAndACastSpellIsUsedUp()
    {
        using var game = new Game();
        Inventory(game).AddSpellToInventory(2);
        game.Do("key 2");
        // While the state is GameStarting, firing casts nothing.
        game.Scene.GameStateManager.SetGameState(GameState.GameStarting);
        game.Reload();
        game.Do("fire");
        Assert.DoesNotContain(Game.All<Spell>(), s => s.name.StartsWith("DoubleJump"));

        // After switching to GameStarted, the double-jump spell takes effect. Mid-air jumps rise
        // to 2, an aura is parented to the player, the spell leaves the inventory, and the
        // selection returns to 0. After 8.1 s the jumps fall back to 1.
        game.Scene.GameStateManager.SetGameState(GameState.GameStarted);
        game.Run(0.05f);
        Assert.Equal(2, game.Local.playerMovement.MaxJumpsInMidair.Value);
        Assert.Single(Game.All<ParticleSystem>(), p => p.name == "DoubleJumpAura(Clone)" && p.transform.parent == game.Local.transform);
        Assert.Equal(0, Inventory(game).SpellIndexInListsSelected.Value);
        Assert.Single(Inventory(game).SpellsInPossesion);
        game.Run(8.1f);
        Assert.Equal(1, game.Local.playerMovement.MaxJumpsInMidair.Value);
    }

    [Fact]
    public void TeammatesAreSparedAndOthersHit()
    {
        using var game = new Game();
        game.Do("join Bob");
        WizardPlayer host = game.Local, bob = game.Player(1);
        // With both players on team 1, the flame leaves the target at full health.
        host.TeamIndex.Value = bob.TeamIndex.Value = 1;
        game.Put(bob, host.transform.position + new Vector3(0, 0, 2.5f));
        game.Reload();
        game.Do("fire", "release");
        game.Run(0.3f);
        Assert.Equal(100, bob.Health.CurrentHealth.Value);

        // Once the teams differ, the same shot takes 10.
        bob.TeamIndex.Value = 2;
        game.Reload();
        game.Do("fire");
        game.Run(0.3f);
        Assert.Equal(90, bob.Health.CurrentHealth.Value);
    }

    [Fact]
    public void AFireballKnocksBackAlongItsForward()
    {
        using var game = new Game();
        WizardPlayer host = game.Local;
        GameObject fireball = Inventory(game).ServerSpellList.GetServerSpellGameObject(1);
        // The fireball is placed 2 units ahead, turned 180 degrees about y so its forward points
        // back at the host.
        GameObject cast = Object.Instantiate(fireball, host.transform.position + new Vector3(0, 0, 2), Quaternion.Euler(0, 180, 0));
        cast.GetComponent<Spell>().Initialize(-1, 1);
        game.Run(0.2f);
        // The hit takes 30 health and knocks the host to about -8 z velocity, which then eases off
        // within 0.5 s.
        Assert.Equal(70, host.Health.CurrentHealth.Value);
        Vector3 velocity = host.GetComponent<Rigidbody>().velocity;
        Assert.Equal(-8f, velocity.z, 1);
        game.Run(0.5f);
        Assert.True(host.GetComponent<Rigidbody>().velocity.z > -7f);
    }

    [Fact]
    public void AContactReplacesASpellsLifetime()
    {
        using var game = new Game();
        game.Reload();
        // Aiming at y = 1000, the flame lives past 1 s and is gone by 3.1 s. Aiming at y = 100, it
        // is gone within 0.2 s, which is how the test shows that contact ends a spell before its
        // lifetime does.
        game.Do("mouse 960 1000", "fire", "release");
        game.Run(1f);
        Assert.Single(Game.All<Spell>(), s => s.name == "GreenFlame(Clone)");
        game.Run(2.1f);
        Assert.DoesNotContain(Game.All<Spell>(), s => s.name == "GreenFlame(Clone)");

        game.Reload();
        game.Do("mouse 960 100", "fire");
        game.Run(0.2f);
        Assert.DoesNotContain(Game.All<Spell>(), s => s.name == "GreenFlame(Clone)");
    }

    [Fact]
    public void TheThiefBaneKnocksTheThiefBackUntilItRecovers()
    {
        using var game = new Game();
        ThiefAI thief = Game.All<ThiefAI>().Single();
        UnityEngine.AI.NavMeshAgent agent = Game.Field<UnityEngine.AI.NavMeshAgent>(thief, "Agent");
        GameObject bane = game.Local.GetComponent<PlayerSpellInventory>().ServerSpellList.GetServerSpellGameObject(3);
        // The bane is placed 2 units behind the thief in z, so the push sends the thief toward +z.
        // Its agent is turned off until it recovers within 2 s.
        GameObject cast = Object.Instantiate(bane, thief.transform.position - new Vector3(0, 0, 2), Quaternion.identity);
        cast.GetComponent<Spell>().Initialize(-1, 0);
        game.Run(0.3f);
        Assert.False(agent.enabled);
        Assert.True(Game.Field<Rigidbody>(thief, "rb").velocity.z > 0f);
        game.Run(2f);
        Assert.True(agent.enabled);
    }

    [Fact]
    public void TheTurretCastsEveryInterval()
    {
        using var game = new Game();
        Assert.Single(Game.All<Spell>(), s => s.name == "TurretBolt(Clone)");
        // The first bolt is gone by 9.75 s. A new one exists by 10.05 s at x < -14.
        game.Run(9.75f);
        Assert.DoesNotContain(Game.All<Spell>(), s => s.name == "TurretBolt(Clone)");
        game.Run(0.3f);
        Assert.Single(Game.All<Spell>(), s => s.name == "TurretBolt(Clone)" && s.transform.position.x < -14f);
    }
}

public class GameFlowRules
{
    private static WizardPlayer KillAndRespawn(Game game)
    {
        game.Local.Health.TakeDamage(100);
        // Two frames let the death be processed and the respawn happen. Local is then either the
        // new player or null.
        game.Session.Frame(1f / 60f);
        game.Session.Frame(1f / 60f);
        return game.Local;
    }

    [Fact]
    public void RespawnFollowsTheGameState()
    {
        using var game = new Game();
        GameStateManager state = game.Scene.GameStateManager;
        Vector3 start = new Vector3(100, 100, 100);
        // By default a player respawns near z = 0. While players are being moved to the start, or
        // during GameStarting, they respawn at (100, 100, 100).
        Assert.Equal(0f, KillAndRespawn(game).transform.position.z, 1);

        state.movingPlayersToStartPosition.Value = true;
        Assert.Equal(start, KillAndRespawn(game).transform.position);
        state.movingPlayersToStartPosition.Value = false;
        state.SetGameState(GameState.GameStarting);
        Assert.Equal(start, KillAndRespawn(game).transform.position);

        state.SetGameState(GameState.GameStarted);
        // During the race there is no respawn. With no players left alive, the game ends.
        Assert.Null(KillAndRespawn(game));
        Assert.Contains("Still 0 players alive", game.Output.ToString());
        Assert.Equal(GameState.GameEnded, state.gameState.Value);
    }

    [Fact]
    public void TheThiefHurtsAPlayerWithFewerCoinsThanItSteals()
    {
        using var game = new Game();
        ThiefAI thief = Game.All<ThiefAI>().Single();
        WizardPlayer host = game.Local;
        host.Wallet.TotalCoins.Value = 10;
        game.Put(host, thief.transform.position + new Vector3(0, 0.2f, 0));
        // With exactly 10 coins, the theft takes all of them and doesn't hurt the player.
        Assert.Equal(0, host.Wallet.TotalCoins.Value);
        Assert.Equal(100, host.Health.CurrentHealth.Value);

        game.Put(host, new Vector3(100, 100, 100));
        host.Wallet.TotalCoins.Value = 9;
        // With 9 coins, fewer than the thief takes, the player is killed instead. The respawned
        // player keeps the 9 coins.
        game.Put(host, thief.transform.position + new Vector3(0, 0.2f, 0));
        Assert.Equal(0, host.Health.CurrentHealth.Value);
        Assert.Equal(9, game.Local.Wallet.TotalCoins.Value);
        Assert.Single(Game.All<ParticleSystem>(), p => p.name == "StolenCoinEffect(Clone)");
    }

    [Fact]
    public void CollectsForAnotherClientAreRefusedAndSecondCollectsIgnored()
    {
        using var game = new Game();
        game.Do("join Bob");
        var fromBob = new ServerRpcParams { Receive = new ServerRpcReceiveParams { SenderClientId = 1 } };
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        CollectableSpell prefab = Game.Field<CollectableSpell[]>(Game.All<CollectableSpellSpawner>().Single(), "spellPrefabList")[0];
        CollectableSpell pickup = Object.Instantiate(prefab, new Vector3(0, 100, 10), Quaternion.identity);
        pickup.SetSpellIndex(1);
        pickup.NetworkObject.Spawn();
        // A collect RPC sent by client 1 for client 0 is refused, so the pickup stays uncollected.
        typeof(CollectableSpell).GetMethod("CollectServerRpc", Private).Invoke(pickup, new object[] { 0ul, fromBob });
        Assert.False(pickup.alreadyCollected);
        // Collect returns 1 on the first call and 0 on any later one. Only client 1 gets the
        // spell.
        Assert.Equal(1, pickup.Collect(1));
        Assert.Equal(0, pickup.Collect(0));
        Assert.Equal(2, game.Player(1).GetComponent<PlayerSpellInventory>().SpellsInPossesion.Count);
        Assert.Single(game.Local.GetComponent<PlayerSpellInventory>().SpellsInPossesion);

        HouseKeys keys = Game.All<HouseKeys>().Single();
        typeof(HouseKeys).GetMethod("CollectServerRpc", Private).Invoke(keys, new object[] { 0ul, fromBob });
        Assert.Contains("Client 1 tried to collect the keys for client 0", game.Output.ToString());
        // The keys follow the same rule: the refused RPC is logged, the first Collect wins, and
        // the winner is client 1.
        Assert.Equal(1, keys.Collect(1));
        Assert.Equal(0, keys.Collect(0));
        Assert.Equal(1ul, game.Scene.GameStateManager.winnerId.Value);
        Assert.Contains("spectator: Bob won the inheritance! / Grandma would be disappointed", game.Show());
    }

    [Fact]
    public void LeavingTheMapHurtsOnlyUntilTheWinnerIsShown()
    {
        using var game = new Game();
        game.Put(game.Local, new Vector3(0, 90, 0));
        Assert.Equal(90, game.Local.Health.CurrentHealth.Value);
        game.Put(game.Local, new Vector3(0, 100, 0));
        game.Scene.GameStateManager.SetGameState(GameState.ShowingWinner);
        // After ShowingWinner, a fall still plays FallSound (two in total) but costs no health.
        game.Put(game.Local, new Vector3(0, 90, 0));
        Assert.Equal(90, game.Local.Health.CurrentHealth.Value);
        Assert.Equal(2, game.Count("[sound] FallSound"));
    }

    [Fact]
    public void TheThiefChangesPointWhenStuck()
    {
        using var game = new Game();
        ThiefAI thief = Game.All<ThiefAI>().Single();
        // With speed 0 the thief can't reach its point. Its timer climbs to about 1.9 s and resets
        // after 2 s.
        thief.Speed = 0f;
        thief.CambiarPuntoDeControl();
        game.Run(1.9f);
        Assert.InRange(thief.Timer, 1.8f, 2f);
        game.Run(0.2f);
        Assert.InRange(thief.Timer, 0f, 0.2f);
    }

    [Fact]
    public void TheLogFollowsItsWaypointsInOrderThenGoes()
    {
        using var game = new Game();
        GameObject prefab = Game.Field<GameObject>(Game.All<KillerLogSpawner>().Single(), "LogPrefab");
        GameObject log = Object.Instantiate(prefab, new Vector3(0, 100, 30), Quaternion.identity);
        MoveTowardsPositions mover = log.GetComponent<MoveTowardsPositions>();
        // The waypoints are visited in list order: first A, 3 units back in z, then B, 3 units
        // along x.
        mover.positions.Add(new GameObject("A") { transform = { position = new Vector3(0, 100, 27) } });
        mover.positions.Add(new GameObject("B") { transform = { position = new Vector3(3, 100, 27) } });
        log.GetComponent<NetworkObject>().Spawn();
        game.Run(1.5f);
        Assert.InRange(log.transform.position.x, 1f, 2f);
        Assert.Equal(27f, log.transform.position.z, 1);
        game.Run(1f);
        // Destroyed Unity objects compare equal to null through UnityEngine.Object's == operator,
        // which is why this check uses == rather than Assert.Null.
        Assert.True(log == null);
    }
}
