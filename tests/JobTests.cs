/*
 * End-to-end tests drive a whole match through the Game helper: commands go in through Do,
 * simulated time passes through Run, RunUntil or Put, and results are read back from Show (the
 * rendered screen), from the Output log, and from private fields fetched by Game.Field. Each test
 * creates its own Game in a using block so that scene objects found by Game.All belong only to
 * that test. J1 also launches the built program as a separate dotnet process and reads its console
 * screen. The classes group the checks into hosting, networking, racing, pickups, combat and world
 * objects.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests
{
    [Fact]
    public void J1_HostAMatch()
    {
        // The test assembly's reference to Session resolves to the built game assembly, so it can
        // be run directly with dotnet.
        string example = typeof(Session).Assembly.Location;
        // Both streams are redirected so the test can send commands and read the whole screen. The
        // working directory is set to the assembly's folder.
        var start = new ProcessStartInfo("dotnet", $"\"{example}\" -name Alice") { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = Path.GetDirectoryName(example) };
        using Process process = Process.Start(start);
        process.StandardInput.WriteLine("show");
        // Closing stdin after "show" lets the child process reach end of input, so ReadToEnd below
        // can return instead of blocking.
        process.StandardInput.Close();
        string screen = process.StandardOutput.ReadToEnd();
        process.WaitForExit();

        Assert.Contains("you: Alice (client 0)", screen);
        Assert.Contains("[Start] button shown", screen);
        Assert.Contains("spells: [1:GreenFlameIcon*]", screen);
        Assert.Contains("dialog: Grandma left her house", screen);
        Assert.Contains("cursor CrosshairCursor", screen);

        // A second, in-process Game checks the hosting state that the console screen does not
        // expose.
        using var game = new Game();
        WizardPlayer host = game.Local;
        UserData data = HostSingleton.Instance.GameManager.NetworkServer.GetUserDataByClientId(0);
        // Before the race every player has team -1, both in the server's user data and on the
        // networked player.
        Assert.Equal(-1, data.teamIndex);
        Assert.Equal(-1, host.TeamIndex.Value);
        PlayerColorDisplay colours = host.GetComponent<PlayerColorDisplay>();
        // Reads teamColors[0] out of the display's private lookup to get the colour the host's
        // mesh is expected to use.
        Color first = Game.Field<Color[]>(Game.Field<PlayerColorLookup>(colours, "teamColorLookup"), "teamColors")[0];
        Assert.Equal(first.ToString(), Game.Field<MeshRenderer[]>(colours, "playerMeshRenderers")[0].material.color.ToString());
        // The local player's minimap icon is drawn at sorting order 1; J2 shows a remote icon at
        // 0, so the local icon stays on top.
        Assert.Equal(1, Game.Field<SpriteRenderer>(colours, "MinimapPlayerIcon").sortingOrder);
        // Six seconds of simulated time are enough for the intro dialog to move on to its next
        // line.
        game.Run(6f);
        Assert.Contains("dialog: Pick up coins and spells", game.Show());
    }
}

public class NetworkJobTests
{
    [Fact]
    public void J2_AnotherPlayerJoins()
    {
        using var game = new Game();
        // A joining client is simulated as "join <name>". It gets client id 1, so Player(1)
        // returns it.
        game.Do("join Bob");
        // A short run lets the name and colour values reach the new player's displays.
        game.Run(0.1f);

        WizardPlayer host = game.Player(0), bob = game.Player(1);
        Assert.Equal("Bob", bob.PlayerName.Value.ToString());
        Assert.Equal(-1, bob.TeamIndex.Value);
        Assert.Equal("Bob", Game.Field<TMPro.TMP_Text>(bob.GetComponent<PlayerNameDisplay>(), "playerNameText").text);
        Assert.False(bob.IsOwner);
        // Only the owner's player canvas is enabled. The host's canvas stays on and the remote
        // player's canvas is off.
        Assert.False(Game.Field<Canvas>(bob, "playerCanvas").enabled);
        Assert.True(Game.Field<Canvas>(host, "playerCanvas").enabled);
        // Colour and Icon are local helpers that read the first mesh renderer and the minimap icon
        // of a player's colour display.
        Color Colour(WizardPlayer p) => Game.Field<MeshRenderer[]>(p.GetComponent<PlayerColorDisplay>(), "playerMeshRenderers")[0].material.color;
        SpriteRenderer Icon(WizardPlayer p) => Game.Field<SpriteRenderer>(p.GetComponent<PlayerColorDisplay>(), "MinimapPlayerIcon");
        Assert.NotEqual(Colour(host).ToString(), Colour(bob).ToString());
        // A remote player's minimap icon takes the same colour as its mesh.
        Assert.Equal(Colour(bob).ToString(), Icon(bob).color.ToString());
        Assert.Equal(1, Icon(host).sortingOrder);
        Assert.Equal(0, Icon(bob).sortingOrder);
    }

    [Fact]
    public void J3_DedicatedServerCountdown()
    {
        // No local player exists with a dedicated server, which is why Local is asserted null
        // below.
        using var game = new Game(dedicatedServer: true);
        game.Run(2f);
        Assert.Null(game.Local);
        // With nobody connected the countdown stays at 25 even after 2 s.
        Assert.Equal(25f, game.Scene.GameStateManager.DedicatedServerCountdownTimer.Value);

        game.Do("join Bob");
        game.Run(1f);
        float left = game.Scene.GameStateManager.DedicatedServerCountdownTimer.Value;
        // Once a client joins, 1 s of simulated time takes about 1 s off the counter (25 - 1 = 24,
        // with ±0.2 of frame slack). The state stays WaitingForPlayers.
        Assert.InRange(left, 23.8f, 24.2f);
        Assert.Equal(GameState.WaitingForPlayers, game.Scene.GameStateManager.gameState.Value);

        // Another 24.5 s pushes the total past 25 s. The timer then reads -1 and GameStarting is
        // logged exactly once.
        game.Run(24.5f);
        Assert.Equal(-1f, game.Scene.GameStateManager.DedicatedServerCountdownTimer.Value);
        Assert.Equal(1, game.Count("GameState changed to: GameStarting"));
        // The joined client is expected within 0.5 of the start position (100, 100, 100).
        Assert.InRange(Vector3.Distance(game.Player(1).transform.position, new Vector3(100, 100, 100)), 0f, 0.5f);
    }
}

public class RaceJobTests
{
    [Fact]
    public void J4_HostStartsTheRace()
    {
        // First scenario: with two players present, only the host enters the ready zone, leaves,
        // and enters again. Because the second player never enters, the all-players-ready flag
        // must stay false.
        using (var two = new Game())
        {
            two.Do("join Bob");
            WizardPlayer alice = two.Local;
            Vector3 home = alice.transform.position, zone = new Vector3(100, 101, 100);
            two.Put(alice, zone);
            two.Put(alice, home);
            two.Put(alice, zone);
            Assert.False(two.Scene.GameStateManager.AllPlayersInReadyZoneTriggered.Value);
        }

        using var game = new Game();
        WizardPlayer host = game.Local;
        // Damage taken before the start is checked below to be healed back to full by clicking
        // start.
        host.Health.TakeDamage(30);
        // "move 0 1" is queued forward input. It should have no effect until the race actually
        // starts (see the z checks below).
        game.Do("click start", "move 0 1");
        GameStateManager state = game.Scene.GameStateManager;
        Assert.Equal(GameState.GameStarting, state.gameState.Value);
        Assert.DoesNotContain("[Start]", game.Show());
        Assert.Equal(100, host.Health.CurrentHealth.Value);

        game.Run(0.5f);
        // After 0.5 s the host has been moved to the start position exactly.
        Assert.Equal(new Vector3(100, 100, 100).ToString(), host.transform.position.ToString());
        Assert.Contains("status: The race will start in 4.", game.Show());
        game.Run(3f);
        // By 3.5 s the map borders have been spawned exactly once, and the forward input still
        // hasn't moved the host off z = 100.
        Assert.Single(Game.All<Unity.Netcode.NetworkObject>(), n => n.name == "MapBorders(Clone)");
        Assert.Equal(100f, host.transform.position.z, 1);

        // At 5.5 s in total the state is GameStarted, GO! is shown, and a single killer log is
        // active.
        game.Run(2f);
        Assert.Equal(GameState.GameStarted, state.gameState.Value);
        Assert.Contains("status: GO!", game.Show());
        Assert.Contains("[sound] GameStartedSound", game.Output.ToString());
        Assert.Single(Game.All<MoveTowardsPositions>());
        // By 8.7 s the status line is cleared and the held forward input has carried the host past
        // z = 101.
        game.Run(3.2f);
        Assert.DoesNotContain("status:", game.Show());
        Assert.True(host.transform.position.z > 101f);
    }

    [Fact]
    public void J5_WalkAndJump()
    {
        using var game = new Game();
        WizardPlayer host = game.Local;
        Rigidbody body = host.GetComponent<Rigidbody>();
        game.Do("move 0 1");
        game.Run(1f);
        // After 1 s of forward input the speed is expected to be between 3.5 and about 4 along +z.
        Assert.InRange(body.velocity.z, 3.5f, 4.01f);
        Assert.True(host.playerMovement.OnFloor);
        // While moving on the floor, the magic particles emit at a rate of 10.
        Assert.Equal(10f, Game.Field<ParticleSystem>(host.playerMovement, "magicParticles").emission.rateOverTime);

        game.Do("jump");
        Assert.True(body.velocity.y > 0f);
        Assert.Contains("[sound] JumpSound", game.Output.ToString());
        Assert.Single(Game.All<ParticleSystem>(), p => p.name == "JumpParticles(Clone)");

        // After the first esc, 2 s of backward input still leave z velocity positive. After the
        // second esc, the same backward input turns it negative. The two checks together show that
        // esc toggles whether movement input applies.
        game.Do("move 0 0", "esc", "move 0 -1");
        game.Run(2f);
        Assert.True(body.velocity.z > 0f);
        game.Do("esc", "move 0 0", "move 0 -1");
        game.Run(2f);
        Assert.True(body.velocity.z < 0f);
    }

    [Fact]
    public void J6_AimAndReload()
    {
        using var game = new Game();
        PlayerAiming aiming = game.Local.GetComponent<PlayerAiming>();
        Transform pivot = Game.Field<Transform>(aiming, "pivot");
        game.Run(1f);
        // One second in, the reload star still shows 0 in the screen text.
        Assert.Contains("reload: star 0.", game.Show());
        game.Run(0.6f);
        // With the 1920-wide screen J18 asserts, x = 960 is the horizontal middle. The vertical
        // down-up-down stroke is the reload gesture, and it happens quickly here, so the faster
        // upstroke clip plays.
        game.Do("mouse 960 800", "mouse 960 500", "mouse 960 800");
        game.Run(0.05f);
        Assert.True(aiming.IsReloaded);
        Assert.Contains("[sound] ReloadDownSound", game.Output.ToString());
        Assert.Contains("[sound] ReloadUpFasterSound", game.Output.ToString());
        // When the wand is reloaded, the cursor becomes the red crosshair.
        Assert.Equal("RedCrosshairCursor", Cursor.currentTexture.name);

        float yaw = pivot.eulerAngles.y;
        game.Do("mouse 1400 540");
        // Moving the mouse right of centre turns the aiming pivot's yaw.
        Assert.NotEqual(yaw, pivot.eulerAngles.y, 1);
        float facing = game.Local.transform.eulerAngles.y;
        // x = 50 is near the left edge. That shows the left-arrow cursor and turns the player;
        // over 1 s the facing changes by 70–72 degrees, with the difference wrapped into 0–360.
        game.Do("mouse 50 540");
        game.Run(1f);
        Assert.Equal("LeftArrowCursor", Cursor.currentTexture.name);
        Assert.InRange((facing - game.Local.transform.eulerAngles.y + 360f) % 360f, 70f, 72f);
        game.Do("esc");
        // Esc swaps the cursor to the wand.
        Assert.Equal("WandCursor", Cursor.currentTexture.name);
    }

    [Fact]
    public void J7_CastASpell()
    {
        using var game = new Game();
        WizardPlayer host = game.Local;
        // Reload is a Game helper that completes the reload gesture, so "fire" can cast at once.
        game.Reload();
        game.Do("fire");

        // Casting creates both a server copy and a client copy of the spell; each is checked to
        // exist exactly once.
        Spell cast = Game.All<Spell>().Single(s => s.name == "GreenFlame(Clone)");
        Assert.Single(Game.All<Spell>(), s => s.name == "GreenFlameClient(Clone)");
        Transform spawnPoint = Game.Field<Transform>(host.GetComponent<SpellLauncher>(), "spellSpawnPoint");
        Assert.True(Vector3.Distance(spawnPoint.position, cast.transform.position) < 0.5f);
        // The spell's forward is the spawn point's forward turned 90 degrees about y. Its
        // rigidbody speed is 15 along that forward.
        Assert.Equal((Quaternion.Euler(0, 90, 0) * spawnPoint.forward).ToString(), cast.transform.forward.ToString());
        Assert.Equal((cast.transform.forward * 15).ToString(), Game.Field<Rigidbody>(cast, "rb").velocity.ToString());
        // The owner is client 0 (the host) and the team is -1, as before any teams are assigned.
        Assert.Equal(0ul, cast.OwnerPlayer);
        Assert.Equal(-1, cast.TeamIndex);
        Assert.True(Game.Field<ParticleSystem>(host.GetComponent<SpellLauncher>(), "spellFiredParticles").isPlaying);
        // Firing uses up the reload, so another cast needs a new gesture.
        Assert.False(host.GetComponent<PlayerAiming>().IsReloaded);
    }
}

public class PickupJobTests
{
    [Fact]
    public void J8_CollectAndSelectSpells()
    {
        using var game = new Game();
        // Waits up to 15 s of simulated time for five collectable spells to exist.
        game.RunUntil(() => Game.All<CollectableSpell>().Length == 5, 15f);
        CollectableSpell pickup = Game.All<CollectableSpell>()[0];
        int index = pickup.SpellIndexInLists;
        // The icon table is indexed by the pickup's spell index and assumes pickups carry 1–3.
        // Spell 0 is already held from the start, as the [0, index] check shows, so its slot is
        // empty.
        string icon = new[] { "", "FireballIcon", "DoubleJumpIcon", "ThiefBaneIcon" }[index];

        // Put moves a player to a position, and here that position overlaps the pickup, so it is
        // collected.
        game.Put(game.Local, pickup.transform.position);
        PlayerSpellInventory inventory = game.Local.GetComponent<PlayerSpellInventory>();
        Assert.Equal(new[] { 0, index }, inventory.SpellsInPossesion.Select(s => s.SpellIndexInLists));
        Assert.Contains("[sound] SpellCollectedSound", game.Output.ToString());
        Assert.Equal(4, Game.All<CollectableSpell>().Length);
        // After collection the screen lists the new spell in slot 2, and the asterisk stays on
        // slot 1.
        Assert.Contains($"spells: [1:GreenFlameIcon*] [2:{icon}]", game.Show());

        // Key 2 selects the second inventory slot, which moves the asterisk and the hand icon to
        // the new spell.
        game.Do("key 2");
        Assert.Equal(index, inventory.SpellIndexInListsSelected.Value);
        Assert.Contains($"spells: [1:GreenFlameIcon] [2:{icon}*]", game.Show());
        Assert.Contains($"hand: {icon}", game.Show());
    }

    [Fact]
    public void J10_Coins()
    {
        using var game = new Game();
        WizardPlayer host = game.Local;
        RespawningCoin coin = Game.All<RespawningCoin>()[0];
        Vector3 first = coin.transform.position;
        game.Put(host, first);
        // Each coin adds 10. The same coin object then moves elsewhere, so touching its new
        // position gives 20.
        Assert.Equal(10, host.Wallet.TotalCoins.Value);
        Assert.Contains("[sound] CoinCollectedSound", game.Output.ToString());
        Assert.NotEqual(first, coin.transform.position);
        game.Put(host, coin.transform.position);
        Assert.Equal(20, host.Wallet.TotalCoins.Value);

        ThiefAI thief = Game.All<ThiefAI>().Single();
        // Touching the thief, slightly above its position, takes 10 coins (20 → 10) and spawns one
        // stolen-coin effect.
        game.Put(host, thief.transform.position + new Vector3(0, 0.2f, 0));
        Assert.Equal(10, host.Wallet.TotalCoins.Value);
        Assert.Single(Game.All<ParticleSystem>(), p => p.name == "StolenCoinEffect(Clone)");
    }
}

public class CombatJobTests
{
    [Fact]
    public void J9_SpellEffects()
    {
        using var game = new Game();
        game.Do("join Bob");
        WizardPlayer host = game.Local, bob = game.Player(1);
        // Places the second player 2.5 units ahead of the host along +z, in the line of fire.
        game.Put(bob, host.transform.position + new Vector3(0, 0, 2.5f));
        game.Reload();
        game.Do("fire");
        game.Run(0.3f);
        // A green flame hit takes 10 health (100 → 90). The spell is removed on hit, with both a
        // hit sound and a spell-hit sound.
        Assert.Equal(90, bob.Health.CurrentHealth.Value);
        Assert.Contains("[sound] HitSound", game.Output.ToString());
        Assert.DoesNotContain(Game.All<Spell>(), s => s.name.StartsWith("GreenFlame"));
        Assert.Contains("[sound] SpellHitSound", game.Output.ToString());
    }

    [Fact]
    public void J11_HealthAndDeath()
    {
        using var game = new Game();
        WizardPlayer host = game.Local;
        // Coins are set to 20 so the test can check that they carry over to the respawned player.
        host.Wallet.TotalCoins.Value = 20;
        Vector3 spikes = game.Scene.Spikes.transform.position + new Vector3(0, 0.5f, 0);
        game.Put(host, spikes);
        // One touch of the spikes halves health, 100 → 50, shown as a 0.50 health bar.
        Assert.Equal(50, host.Health.CurrentHealth.Value);
        Assert.Contains("health bar 0.50", game.Show());
        Assert.Contains("[sound] HitSound", game.Output.ToString());

        // The host is lifted off the spikes first so that the second Put is a fresh contact.
        game.Put(host, new Vector3(0, 100, 0));
        game.Put(host, spikes);
        WizardPlayer respawned = game.Local;
        // The second spike hit kills the host. Local now returns a new player object with full
        // health, the same 20 coins, and z near 0.
        Assert.NotSame(host, respawned);
        Assert.Equal(20, respawned.Wallet.TotalCoins.Value);
        Assert.Equal(100, respawned.Health.CurrentHealth.Value);
        Assert.Equal(0f, respawned.transform.position.z, 1);

        // Dropping from y = 100 to y = 90 counts as a fall and costs 10 health.
        game.Put(respawned, new Vector3(0, 90, 0));
        Assert.Equal(90, respawned.Health.CurrentHealth.Value);
        Assert.Contains("[sound] FallSound", game.Output.ToString());
    }

    [Fact]
    public void J12_Spectate()
    {
        using var game = new Game();
        // Three players are used so that after the host dies, two remain to spectate.
        game.Do("join Bob", "join Carol", "click start");
        game.Run(6f);
        Assert.Equal(GameState.GameStarted, game.Scene.GameStateManager.gameState.Value);
        // Killing the host during the race leaves no local player and brings up the spectator
        // screen.
        game.Local.Health.TakeDamage(100);
        game.Run(0.1f);
        Assert.Null(game.Local);
        Assert.Contains("spectator: Spectator Mode / You can continue spectating or leave the game [LastPlayerButton] [NextPlayerButton]", game.Show());

        // A followed player's virtual camera has priority 15; every other player's camera has 10.
        int Priority(ulong client) => Game.Field<Cinemachine.CinemachineVirtualCamera>(game.Player(client).GetComponent<PlayerAiming>(), "virtualCamera").Priority;
        game.Do("click next");
        // Traced from the asserts: next follows client 1, next again client 2, a third next
        // follows neither, and last goes back to client 2.
        Assert.Equal((15, 10), (Priority(1), Priority(2)));
        game.Do("click next");
        Assert.Equal((10, 15), (Priority(1), Priority(2)));
        game.Do("click next");
        Assert.Equal((10, 10), (Priority(1), Priority(2)));
        game.Do("click last");
        Assert.Equal((10, 15), (Priority(1), Priority(2)));
    }

    [Fact]
    public void J13_Win()
    {
        using var game = new Game();
        game.Do("join Bob", "click start");
        game.Run(6f);
        WizardPlayer host = game.Local;
        // Touching the house keys ends the race with the host as winner.
        game.Put(host, Game.All<HouseKeys>().Single().transform.position);
        Assert.Equal(GameState.ShowingWinner, game.Scene.GameStateManager.gameState.Value);
        Assert.Contains("[sound] PlayerWinSound", game.Output.ToString());
        Assert.Contains("spectator: You won the inheritance! / Grandma would be happy \n", game.Show().Replace("\r", ""));
        int Priority(WizardPlayer p) => Game.Field<Cinemachine.CinemachineVirtualCamera>(p.GetComponent<PlayerAiming>(), "virtualCamera").Priority;
        // The winner's camera outranks the other player's, the winner's canvas is hidden, and the
        // log stops (speed 0).
        Assert.True(Priority(host) > Priority(game.Player(1)));
        Assert.False(Game.Field<Canvas>(host, "playerCanvas").enabled);
        Assert.Equal(0f, Game.All<MoveTowardsPositions>().Single().Speed);

        // After 7.1 s the state moves on to GameEnded and the log is removed.
        game.Run(7.1f);
        Assert.Equal(GameState.GameEnded, game.Scene.GameStateManager.gameState.Value);
        Assert.Contains("spectator: Game Ended / Please return to lobby", game.Show());
        Assert.Empty(Game.All<MoveTowardsPositions>());
    }
}

public class WorldJobTests
{
    [Fact]
    public void J14_Thief()
    {
        using var game = new Game();
        ThiefAI thief = Game.All<ThiefAI>().Single();
        // The thief has 4 control points, its current Direction is one of them, and half a second
        // of running brings it closer to that point.
        Assert.Equal(4, thief.ControlPoints.Count);
        Assert.Contains(thief.Direction, thief.ControlPoints);
        float before = Vector3.Distance(thief.transform.position, thief.Direction);
        game.Run(0.5f);
        Assert.True(Vector3.Distance(thief.transform.position, thief.Direction) < before);

        WizardPlayer host = game.Local;
        host.Wallet.TotalCoins.Value = 50;
        // A player 3 units from the thief with 50 coins becomes its Objective.
        game.Put(host, thief.transform.position + new Vector3(3, 0.2f, 0));
        Assert.Same(host.gameObject, thief.Objective);
        game.Run(1f);
        Assert.Null(thief.Objective);
        // Within 1 s the thief steals 10 (50 → 40) and drops the objective. The player is either
        // under an external impulse or moving faster than 5.
        Assert.Equal(40, host.Wallet.TotalCoins.Value);
        Assert.True(Game.Field<bool>(host.playerMovement, "isExternalImpulseActive") || host.GetComponent<Rigidbody>().velocity.magnitude > 5f);
    }

    [Fact]
    public void J15_KillerLog()
    {
        using var game = new Game();
        game.Do("click start");
        // By 5.3 s after start, one log exists within 1 unit of (100, 100, 150).
        game.Run(5.3f);
        MoveTowardsPositions log = Game.All<MoveTowardsPositions>().Single();
        Transform trunk = Game.Field<GameObject>(log.GetComponent<RotateChild>(), "rotatingChild").transform;
        Vector3 start = log.transform.position;
        Quaternion roll = trunk.localRotation;
        Assert.True(Vector3.Distance(start, new Vector3(100, 100, 150)) < 1f);
        game.Run(1f);
        // One second later the log is about 3 units lower in z and its trunk has rolled.
        Assert.Equal(start.z - 3f, log.transform.position.z, 1);
        Assert.NotEqual(roll, trunk.localRotation);
        game.Run(7f);
        // Seven more seconds and the log is gone.
        Assert.Empty(Game.All<MoveTowardsPositions>());

        // Win, then wait for GameEnded, to test that a new round can begin.
        game.Put(game.Local, Game.All<HouseKeys>().Single().transform.position);
        game.Run(7.1f);
        Assert.Equal(GameState.GameEnded, game.Scene.GameStateManager.gameState.Value);
        game.Do("join Bob", "join Carol");
        // Both joined players are placed in the ready zone. Within 5.2 s the game restarts with a
        // fresh log.
        game.Put(game.Player(1), new Vector3(100, 101, 100));
        game.Put(game.Player(2), new Vector3(100, 101, 100));
        game.Run(5.2f);
        Assert.Equal(GameState.GameStarted, game.Scene.GameStateManager.gameState.Value);
        Assert.Single(Game.All<MoveTowardsPositions>());
    }

    [Fact]
    public void J16_Cannon()
    {
        using var game = new Game();
        WizardPlayer host = game.Local;
        // The expected launch velocity is the cannon's forward times 12.
        Vector3 launch = game.Scene.Cannon.transform.forward * 12f;
        game.Put(host, game.Scene.Cannon.transform.position);
        Assert.Contains("[sound] CannonSound", game.Output.ToString());
        // Sideways input is given so the test can check that it doesn't change the launch velocity
        // during the first 0.5 s.
        game.Do("move 1 0");
        game.Run(0.5f);
        Assert.InRange(Vector3.Distance(launch, host.GetComponent<Rigidbody>().velocity), 0f, 0.3f);
        game.Run(0.5f);
        // After a further 0.5 s the velocity has moved more than 1 away from the launch value.
        Assert.True(Vector3.Distance(launch, host.GetComponent<Rigidbody>().velocity) > 1f);
    }

    [Fact]
    public void J17_SoundSettings()
    {
        // A unique temporary prefs file keeps saved volumes from leaking between runs.
        string prefs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"wizard-race-{System.Guid.NewGuid()}.json");
        using (var game = new Game(prefs: prefs))
        {
            Assert.Contains("volume: master 80, music 80, sfx 80", game.Show());
            game.Scene.Mixer.GetFloat("MasterVolume", out float db);
            // Volumes are converted to mixer decibels as 20·log10(v). For example, 0.8 gives about
            // -1.94 dB and 0.5 gives -6.0206 dB.
            Assert.Equal(20f * MathF.Log10(0.8f), db, 4);
            game.Do("volume master 0.5");
            game.Scene.Mixer.GetFloat("MasterVolume", out db);
            Assert.Equal(-6.0206f, db, 3);
            Assert.Contains("volume: master 50", game.Show());
        }
        // A new Game reading the same prefs file must restore the changed master volume and keep
        // the others at 80.
        using (var game = new Game(prefs: prefs))
        {
            Assert.Equal(0.5f, game.Scene.MasterSlider.value);
            Assert.Contains("volume: master 50, music 80, sfx 80", game.Show());
        }
    }

    [Fact]
    public void J18_ScreenWidth()
    {
        using var game = new Game();
        Assert.Equal(1920, SaveCurrentResolution.Instance.CurrentWidthResolution);
        game.Do("mouse 1200 540");
        game.Run(0.1f);
        // At 1920 wide, x = 1200 is inside the central area and shows the crosshair.
        Assert.Equal("CrosshairCursor", Cursor.currentTexture.name);
        game.Do("resize 1280 720");
        game.Run(0.1f);
        // After resizing to 1280, the same x = 1200 is near the right edge. The stored width
        // updates and the cursor becomes the right arrow.
        Assert.Equal(1280, SaveCurrentResolution.Instance.CurrentWidthResolution);
        Assert.Equal("RightArrowCursor", Cursor.currentTexture.name);
    }

    [Fact]
    public void J19_QueueName()
    {
        // Each queue enum value maps to its matchmaking queue name.
        Assert.Equal("solo-queue", new GameInfo { gameQueue = GameQueue.Solo }.ToMultiplayQueue());
        Assert.Equal("team-queue", new GameInfo { gameQueue = GameQueue.Team }.ToMultiplayQueue());
    }
}
