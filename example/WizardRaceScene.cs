/*
 * Builds the game's scene in code inside Engine.LoadScene. It sets up physics layers, the camera
 * and networking singletons, the lobby and race ground, the HUD, the networked player prefab,
 * spells, lobby hazards and race objects. Serialized fields are filled by name through Wiring.Add
 * and Wiring.Set, so every anonymous-object property name must match a field on the target
 * component. Order matters: layers are named before any NameToLayer or GetMask lookup, and the
 * player prefab is set on the NetworkManager before BuildSpells reads it back. The public fields
 * are what Session and ScreenText drive and read.
 */
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;

/// <summary>
/// The game's scene and prefabs, built in code and wired as the editor would wire them. Art and
/// sounds are blank placeholders named after their role.
///
/// Layout: the lobby is a platform around (0, 99, 0) with the spawn points at its centre, the spell
/// pickups ahead (+z), the coins behind, the spikes and the cannon to the sides and the turret in a
/// corner. The race starts in the ready zone at (100, 100, 100) and runs +z past the thief to the
/// house keys at (100, 100, 160); the killer log rolls back along it.
/// </summary>
public sealed class WizardRaceScene
{
    /// <summary>
    /// These references are kept for Session's commands and ScreenText's report; they are set
    /// during Build.
    /// </summary>
    public NetworkManager NetworkManager;
    public GameStateManager GameStateManager;
    public TMP_Text StatusText;
    public SpectatorHUD SpectatorHUD;
    public Button LastButton, NextButton;
    public List<TMP_Text> Dialogs;
    public Slider MasterSlider, MusicSlider, SfxSlider;
    public TMP_Text MasterText, MusicText, SfxText;
    public AudioMixer Mixer;
    public GameObject Spikes, Cannon;
    public CastSpellInDirectionAtIntervals Turret;

    /// <summary>
    /// One InputReader instance is shared by every player component that reads input.
    /// </summary>
    private InputReader inputReader;
    private SoundFXManager soundFX;

    public static WizardRaceScene Load()
    {
        var scene = new WizardRaceScene();
        // Build is passed as the load callback, and the returned scene holds the references that
        // Build filled in.
        Engine.LoadScene(scene.Build);
        return scene;
    }

    private void Build()
    {
        // Layers 6 to 9 are named first because every later NameToLayer and GetMask call looks
        // them up by these names.
        Engine.Layers[6] = "Ground";
        Engine.Layers[7] = "IgnoreProjectile";
        Engine.Layers[8] = "Spell";
        Engine.Layers[9] = "Zone";
        // Physics settings: queries don't hit triggers, so zones and pickups are neither ground nor
        // taken space; spells pass through each other and through zones.
        Physics.queriesHitTriggers = false;
        // Layer 8 is Spell, so spells ignore other spells.
        Physics.IgnoreLayerCollision(8, 8);
        // Layer 9 is Zone, so spells also pass through the map bounds, the ready zone and the
        // thief's range spheres.
        Physics.IgnoreLayerCollision(8, 9);
        inputReader = ScriptableObject.CreateInstance<InputReader>();

        // The MainCamera tag lets Camera.main find this camera.
        Make("Main Camera", new Vector3(0, 105, -10)).Add<Camera>().gameObject.tag = "MainCamera";
        Make("EventSystem").Add<EventSystem>();
        // Bootstrap and the two singletons share one GameObject.
        Make("Bootstrap").Add<Bootstrap>().gameObject.Add<HostSingleton>().gameObject.Add<ServerSingleton>();
        Make("RemotePeers").Add<RemotePeers>();

        GameObject soundFXObject = Engine.CreatePrefab("SoundFXObject");
        // The manager is given the AudioSource on the sound prefab, not the prefab's GameObject.
        soundFX = Make("SoundFXManager").Add<SoundFXManager>(new { soundFXObject = soundFXObject.Add<AudioSource>() });

        // A ground centred at y 98.5 with height 1 has its top at y 99. The race ground spans x 88
        // to 112 and z 95 to 165.
        Ground("LobbyGround", new Vector3(0, 98.5f, 0), new Vector3(40, 1, 40));
        Ground("RaceGround", new Vector3(100, 98.5f, 130), new Vector3(24, 1, 70));
        // The bounds trigger spans x -30 to 130, y 95 to 135 and z -50 to 180, which encloses both
        // grounds. Leaving it is handled by DealDamageOnLeave with damage 10.
        GameObject mapBounds = Networked("MapBounds", new Vector3(50, 115, 65));
        mapBounds.layer = LayerMask.NameToLayer("Zone");
        mapBounds.Add<BoxCollider>(new { isTrigger = true, size = new Vector3(160, 40, 230) });
        mapBounds.Add<DealDamageOnLeave>(new { damage = 10, fallAudioClip = Clip("FallSound") });
        // Spawn points sit at x = i*3-3, giving -3, 0, 3 and 6, at y 100, one unit above the lobby
        // floor.
        for (int i = 0; i < 4; i++) Make($"Spawnpoint{i}", new Vector3(i * 3 - 3, 100, 0)).Add<Spawnpoint>();

        BuildHud();
        WizardPlayer playerPrefab = BuildPlayer();
        NetworkManager = Make("NetworkManager").Add<NetworkManager>();
        // This must precede BuildSpells, which reads the player prefab back from
        // NetworkConfig.PlayerPrefab to wire the spell lists.
        NetworkManager.NetworkConfig.PlayerPrefab = playerPrefab.gameObject;
        // RespawnHandler is given the same prefab instance the NetworkManager spawns.
        Networked("RespawnHandler").Add<RespawnHandler>(new { playerPrefab });

        BuildSpells();
        BuildLobby();
        BuildRace();
    }

    /// <summary>
    /// SetParent with worldPositionStays false, then a local position, places children relative to
    /// their parent. With no parent, the position is the world position.
    /// </summary>
    private static GameObject Make(string name, Vector3 position = default, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>
    /// UI objects get a RectTransform, and passing active false lets hidden HUD parts start
    /// inactive.
    /// </summary>
    private static GameObject Ui(string name, Transform parent, Vector3 position = default, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// A scene object with a NetworkObject, so it takes part in networking as an in-scene object.
    /// </summary>
    private static GameObject Networked(string name, Vector3 position = default)
    {
        GameObject go = Make(name, position);
        go.Add<NetworkObject>();
        return go;
    }

    /// <summary>
    /// Prefabs come from Engine.CreatePrefab; only networked ones get a NetworkObject.
    /// </summary>
    private static GameObject Prefab(string name, bool networked = false)
    {
        GameObject prefab = Engine.CreatePrefab(name);
        if (networked) prefab.Add<NetworkObject>();
        return prefab;
    }

    /// <summary>
    /// 22050 samples at 44100 Hz in one channel give a half-second clip.
    /// </summary>
    private static AudioClip Clip(string name) => AudioClip.Create(name, 22050, 1, 44100, false);
    private static Sprite Art(string name) => new() { name = name };
    private static Texture2D CursorImage(string name) => new(32, 32) { name = name };
    /// <summary>
    /// The anonymous property "text" is matched by Wiring to the component's field of the same
    /// name.
    /// </summary>
    private static TMP_Text Text(string name, Transform parent, string text = "", bool active = true) =>
        Ui(name, parent, active: active).Add<TMP_Text>(new { text });

    private static void Ground(string name, Vector3 center, Vector3 size)
    {
        GameObject ground = Make(name, center);
        ground.layer = LayerMask.NameToLayer("Ground");
        ground.Add<BoxCollider>(new { size });
        ground.Add<MeshRenderer>();
    }

    private static GameObject Effect(string name, float seconds)
    {
        GameObject effect = Prefab(name);
        effect.Add<ParticleSystem>();
        effect.Add<Lifetime>(new { lifetime = seconds });
        return effect;
    }

    /// <summary>
    /// A persistent listener makes the handler part of the button's onClick, so onClick.Invoke in
    /// Session.Click reaches it.
    /// </summary>
    private static Button Button(string name, Transform parent, Vector3 position, UnityEngine.Events.UnityAction onClick)
    {
        Button button = Ui(name, parent, position).Add<Button>();
        UnityEventTools.AddPersistentListener(button.onClick, onClick);
        return button;
    }

    private void BuildHud()
    {
        // The HUD canvas is a root object, so its children's visibility depends on this canvas
        // being enabled.
        GameObject hud = Ui("HUD", null);
        hud.Add<Canvas>();
        GameHUD gameHUD = hud.Add<GameHUD>();
        Networked("ResolutionSaver").Add<SaveCurrentResolution>(new { gameHUD });

        // The status text starts inactive and appears in ScreenText only once activated.
        StatusText = Text("StatusText", hud.transform, active: false);
        GameObject spectator = Ui("SpectatorHUD", hud.transform, active: false);
        SpectatorHUD = spectator.Add<SpectatorHUD>(new
        {
            primaryText = Text("PrimaryText", spectator.transform),
            secondaryText = Text("SecondaryText", spectator.transform),
        });
        // The spectator buttons are bound to SpectatorHUD's methods after it exists, then stored
        // into its fields by name. LeaveGameButton is stored but given no listener here.
        LastButton = Button("LastPlayerButton", spectator.transform, new Vector3(-300, -400, 0), SpectatorHUD.SpectateLast);
        NextButton = Button("NextPlayerButton", spectator.transform, new Vector3(300, -400, 0), SpectatorHUD.SpectateNext);
        Wiring.Set(SpectatorHUD, new { LastPlayerButton = LastButton, NextPlayerButton = NextButton, LeaveGameButton = Ui("LeaveGameButton", spectator.transform, new Vector3(0, -460, 0)).Add<Button>() });

        // GameStateManager gets the spectator object and status text it switches on and off, plus
        // the cursor and game sounds.
        GameStateManager = Networked("GameStateManager").Add<GameStateManager>(new
        {
            wandCursor = CursorImage("WandCursor"),
            spectatorHUDGameobject = spectator,
            statusText = StatusText,
            gameStartedClip = Clip("GameStartedSound"),
            playerWinClip = Clip("PlayerWinSound"),
        });

        GameObject dialogs = Ui("Dialogs", hud.transform);
        // All three dialogs start inactive; DialogDiapositives receives them in this order along
        // with a background image.
        Dialogs = new List<TMP_Text>
        {
            Text("Dialog1", dialogs.transform, "Grandma left her house to whoever gets the keys first!", false),
            Text("Dialog2", dialogs.transform, "Pick up coins and spells while the others arrive.", false),
            Text("Dialog3", dialogs.transform, "Mind the thief on the way: he steals coins.", false),
        };
        dialogs.Add<DialogDiapositives>(new { dialogs = Dialogs, background = Ui("DialogBackground", dialogs.transform).Add<Image>() });

        GameObject settings = Ui("Settings", hud.transform);
        Mixer = new AudioMixer { name = "MainMixer" };
        // The mixer manager is added first because the slider listeners need its instance. Its
        // slider and text fields are filled afterwards.
        SoundMixerManager mixerManager = settings.Add<SoundMixerManager>(new { audioMixer = Mixer });
        MasterSlider = Ui("MasterSlider", settings.transform).Add<Slider>();
        MusicSlider = Ui("MusicSlider", settings.transform).Add<Slider>();
        SfxSlider = Ui("SfxSlider", settings.transform).Add<Slider>();
        // Each slider change calls the matching mixer-manager setter with the new value, which is
        // how the "volume" command reaches the mixer.
        UnityEventTools.AddPersistentListener(MasterSlider.onValueChanged, mixerManager.SetMasterVolume);
        UnityEventTools.AddPersistentListener(MusicSlider.onValueChanged, mixerManager.SetMusicVolume);
        UnityEventTools.AddPersistentListener(SfxSlider.onValueChanged, mixerManager.SetSFXVolume);
        (MasterText, MusicText, SfxText) = (Text("MasterText", settings.transform), Text("MusicText", settings.transform), Text("SfxText", settings.transform));
        Wiring.Set(mixerManager, new { masterSlider = MasterSlider, musicSlider = MusicSlider, sfxSlider = SfxSlider, masterText = MasterText, musicText = MusicText, sfxText = SfxText });
    }

    /// <summary>
    /// Builds the networked player prefab. Components that others reference are added first, and
    /// fields that need later components are filled with Wiring.Set afterwards.
    /// </summary>
    private WizardPlayer BuildPlayer()
    {
        GameObject player = Prefab("Player", networked: true);
        Transform root = player.transform;
        // The player uses the IgnoreProjectile layer rather than Default.
        player.layer = LayerMask.NameToLayer("IgnoreProjectile");
        player.Add<NetworkTransform>();
        Rigidbody rb = player.Add<Rigidbody>(new { mass = 10f, interpolation = RigidbodyInterpolation.Interpolate });
        CapsuleCollider capsule = player.Add<CapsuleCollider>();

        GameObject body = Make("Body", Vector3.zero, root);
        // The body and hat renderers are the ones PlayerColorDisplay is given to colour.
        MeshRenderer[] meshes = { body.Add<MeshRenderer>(), Make("Hat", new Vector3(0, 1, 0), body.transform).Add<MeshRenderer>() };
        GameObject pivot = Make("Pivot", new Vector3(0, 0.5f, 0), root);
        // The wand hangs under the aiming pivot, with the spell spawn point 1.2 units out along
        // its local x axis, so turning the pivot moves the spawn point.
        GameObject spawnPoint = Make("SpellSpawnPoint", new Vector3(1.2f, 0, 0), Make("Wand", Vector3.zero, pivot.transform).transform);
        ParticleSystem firedParticles = spawnPoint.Add<ParticleSystem>();
        ParticleSystem magicParticles = Make("MagicParticles", Vector3.zero, root).Add<ParticleSystem>();
        GameObject dust = Make("FloorDust", new Vector3(0, -1, 0), root);
        ParticleSystem dustParticles = dust.Add<ParticleSystem>();
        // The camera sits 3 up and 6 behind, pitched 15 degrees, and follows the root; ScreenText
        // reads the followed root to name the camera's target.
        GameObject cameraObject = Make("VirtualCamera", new Vector3(0, 3, -6), root);
        cameraObject.transform.localRotation = Quaternion.Euler(15, 0, 0);
        CinemachineVirtualCamera virtualCamera = cameraObject.Add<CinemachineVirtualCamera>(new { Follow = root });
        SpriteRenderer minimapIcon = Make("MinimapIcon", new Vector3(0, 10, 0), root).Add<SpriteRenderer>();
        TMP_Text nameLabel = Make("NameLabel", new Vector3(0, 1.5f, 0), root).Add<TMP_Text>();

        // The player canvas holds the health bar, the spell bar and the start button. Hand and
        // follow-camera canvases hold the spell-in-hand image and the reload star.
        GameObject canvasObject = Ui("PlayerCanvas", root);
        Canvas canvas = canvasObject.Add<Canvas>();
        Image healthBar = Ui("HealthBar", canvasObject.transform, new Vector3(-700, 480, 0)).Add<Image>();
        Transform spellBar = Ui("SpellBar", canvasObject.transform, new Vector3(0, -480, 0)).transform;
        GameObject handObject = Ui("HandCanvas", root);
        Canvas handCanvas = handObject.Add<Canvas>();
        Image handImage = Ui("HandImage", handObject.transform).Add<Image>();
        GameObject followCam = Ui("FollowCamCanvas", root);
        Canvas followCamCanvas = followCam.Add<Canvas>();
        Image reloadStar = Ui("ReloadStar", followCam.transform).Add<Image>();

        // PlayerAudio is added first because Health, CoinWallet and PlayerMovement take it. Its
        // own fields are set once PlayerAiming exists.
        var playerAudio = player.Add<PlayerAudio>();
        var health = player.Add<Health>(new { playerAudio });
        var wallet = player.Add<CoinWallet>(new { health, playerAudio });
        var movement = player.Add<PlayerMovement>(new
        {
            inputReader, bodyTransform = body.transform, rb, magicParticles, capsuleCollider = capsule, playerAudio,
            smoothingFactor = 10f,
        });
        // WizardPlayer links the canvas, health, wallet and movement; RemotePeers reaches movement
        // through playerMovement.
        var wizard = player.Add<WizardPlayer>(new { playerCanvas = canvas, Health = health, Wallet = wallet, playerMovement = movement });
        var aiming = player.Add<PlayerAiming>(new { inputReader, pivot = pivot.transform, virtualCamera, followCamCanvas, reloadStarImage = reloadStar });
        Wiring.Set(playerAudio, new
        {
            playerAiming = aiming,
            ReloadDownAudio = Clip("ReloadDownSound"),
            ReloadUpAudio = Clip("ReloadUpSound"),
            ReloadUpFasterAudio = Clip("ReloadUpFasterSound"),
            ReloadCancelledAudio = Clip("ReloadCancelledSound"),
            hitAudioClips = new[] { Clip("HitSound1"), Clip("HitSound2") },
            collectedSpellClip = Clip("SpellCollectedSound"),
            jumpAudioClip = Clip("JumpSound"),
            coinCollectedClip = Clip("CoinCollectedSound"),
        });
        // The inventory's spell and image lists are left empty here and set in BuildSpells.
        var inventory = player.Add<PlayerSpellInventory>(new { playerAudio, inputReader, spellOnHandCanvas = handCanvas, spellOnHandImage = handImage });
        player.Add<SpellLauncher>(new
        {
            player = wizard, inputReader, spellSpawnPoint = spawnPoint.transform, wallet, spellFiredParticles = firedParticles,
            playerCollider = capsule, playerAiming = aiming, playerSpellInventory = inventory, muzzleFlashDuration = 0.3f,
        });
        player.Add<PlayerCursor>(new
        {
            wandCursor = CursorImage("WandCursor"),
            CrosshairCursor = CursorImage("CrosshairCursor"),
            redCrosshairCursor = CursorImage("RedCrosshairCursor"),
            leftArrowCursor = CursorImage("LeftArrowCursor"),
            rightArrowCursor = CursorImage("RightArrowCursor"),
            inputReader,
            playerAiming = aiming,
        });
        var playerCanvas = player.Add<PlayerCanvas>(new { canvas });
        // PlayerCanvas is added before the button so its StartGame method can be bound, then the
        // button is stored into its startGameButton field.
        Wiring.Set(playerCanvas, new { startGameButton = Button("StartButton", canvasObject.transform, new Vector3(0, -400, 0), playerCanvas.StartGame) });
        player.Add<HealthDisplay>(new { health, healthBarImage = healthBar });
        // UISpellSelector fills the spell bar with instances of the slot prefab, and ScreenText
        // reads those children back.
        player.Add<UISpellSelector>(new { SpellSelectionEntityHolder = spellBar, playerSpellInventory = inventory, spellItemPrefab = BuildSpellSlot() });
        var colors = ScriptableObject.CreateInstance<PlayerColorLookup>();
        // Eight team colours are supplied for the lookup.
        Wiring.Set(colors, new { teamColors = new[] { new Color(0.9f, 0.2f, 0.2f), new Color(0.2f, 0.4f, 0.9f), new Color(0.2f, 0.8f, 0.3f), new Color(0.9f, 0.8f, 0.2f), new Color(0.7f, 0.3f, 0.9f), new Color(0.9f, 0.5f, 0.1f), new Color(0.2f, 0.8f, 0.8f), new Color(0.9f, 0.4f, 0.7f) } });
        player.Add<PlayerColorDisplay>(new { teamColorLookup = colors, player = wizard, playerMeshRenderers = meshes, MinimapPlayerIcon = minimapIcon });
        player.Add<PlayerNameDisplay>(new { player = wizard, playerNameText = nameLabel });
        player.Add<SpawnParticleOnJump>(new { particle = Effect("JumpParticles", 1f), playerMovement = movement });
        // The dust components sit on the FloorDust child, one unit below the player root.
        dust.Add<CreateParticleIfPlayerIsOnFloor>(new { linkedParticleSystem = dustParticles, playerMovement = movement, playerTransform = root });
        dust.Add<ParticleAligner>(new { playerTransform = root });
        return wizard;
    }

    private static SpellItemDisplay BuildSpellSlot()
    {
        GameObject slot = Engine.CreatePrefab("SpellSlot");
        // The selected indicator starts inactive; ScreenText prints "*" for a slot whose indicator
        // is active.
        GameObject indicator = Ui("SelectedIndicator", slot.transform, active: false);
        return slot.Add<SpellItemDisplay>(new
        {
            keyBindText = Ui("KeyBind", slot.transform).Add<TMP_Text>(),
            spellImage = Ui("SpellImage", slot.transform).Add<Image>(),
            SpellSelectedIndicator = indicator,
        });
    }

    /// <summary>
    /// A spell prefab uses the Spell layer, a 0.3 radius trigger and a rigidbody without gravity.
    /// With shortenedOnContact, DestroySelfOnContact is added with lifetimeOnContact 0.
    /// </summary>
    private GameObject Spell(string name, int index, SpellMovement movement, int speed, float lifetime, bool shortenedOnContact)
    {
        GameObject prefab = Prefab(name);
        prefab.layer = LayerMask.NameToLayer("Spell");
        Rigidbody rb = prefab.Add<Rigidbody>(new { useGravity = false });
        prefab.Add<SphereCollider>(new { isTrigger = true, radius = 0.3f });
        Spell spell = prefab.Add<Spell>(new { rb, SpellIndexInLists = index, Speed = speed, spellMovement = movement });
        Lifetime lifetimeScript = prefab.Add<Lifetime>(new { lifetime });
        if (shortenedOnContact) prefab.Add<DestroySelfOnContact>(new { lifetimeScript, spell, lifetimeOnContact = 0 });
        return prefab;
    }

    private void BuildSpells()
    {
        // Server copies do the work; client copies are what a peer sees (and hears) of a cast.
        GameObject[] server =
        {
            Spell("GreenFlame", 0, SpellMovement.forward, 15, 3f, true),
            Spell("Fireball", 1, SpellMovement.forward, 12, 3f, true),
            Spell("DoubleJump", 2, SpellMovement.none, 0, 8f, false),
            Spell("ThiefBane", 3, SpellMovement.forward, 15, 3f, true),
        };
        // GreenFlame deals 10 damage. Fireball deals 30 and knocks back with power 8, DoubleJump
        // changes movement, and ThiefBane knocks back AI with power 10.
        server[0].Add<SpellDealDamageOnContact>(new { spell = server[0].GetComponent<Spell>(), damage = 10 });
        server[1].Add<SpellDealDamageOnContact>(new { spell = server[1].GetComponent<Spell>(), damage = 30 });
        server[1].Add<DealKnockbackOnContact>(new { spell = server[1].GetComponent<Spell>(), knockbackPower = 8, knockbackRecoveryTime = 0.5f });
        server[2].Add<ModifyPlayerMovement>(new { spell = server[2].GetComponent<Spell>() });
        server[3].Add<SpellDealKockbackToAI>(new { knockbackPower = 10, knockbackRecoveryTime = 2f });

        GameObject hitEffect = Effect("SpellHitEffect", 1f);
        hitEffect.Add<GenerateAudioSource>(new { fxClip = new[] { Clip("SpellHitSound1"), Clip("SpellHitSound2") } });
        GameObject[] client =
        {
            Spell("GreenFlameClient", 0, SpellMovement.forward, 15, 3f, true),
            Spell("FireballClient", 1, SpellMovement.forward, 12, 3f, true),
            Spell("DoubleJumpClient", 2, SpellMovement.none, 0, 8f, false),
            Spell("ThiefBaneClient", 3, SpellMovement.forward, 15, 3f, true),
        };
        // Only the client copies of the three projectiles (0, 1 and 3) spawn the hit effect when
        // destroyed.
        foreach (int i in new[] { 0, 1, 3 }) client[i].Add<SpawnOnDestroy>(new { prefab = hitEffect });
        // The aura lasts 8 seconds, the same as the DoubleJump spell's lifetime.
        client[2].Add<CreateParticleOnPlayer>(new { spell = client[2].GetComponent<Spell>(), particlesPrefab = Effect("DoubleJumpAura", 8f).GetComponent<ParticleSystem>() });

        var serverList = ScriptableObject.CreateInstance<ServerSpellList>();
        var clientList = ScriptableObject.CreateInstance<ClientSpellList>();
        var imageList = ScriptableObject.CreateInstance<SpellImageList>();
        Wiring.Set(serverList, new { serverProjectilePrefabs = server });
        Wiring.Set(clientList, new { clientProjectilePrefabs = client });
        Wiring.Set(imageList, new { spellImages = new[] { Art("GreenFlameIcon"), Art("FireballIcon"), Art("DoubleJumpIcon"), Art("ThiefBaneIcon") } });
        // The lists are set on the player prefab that the NetworkManager holds, so every spawned
        // player gets them.
        Wiring.Set(NetworkManager.NetworkConfig.PlayerPrefab.GetComponent<PlayerSpellInventory>(), new { ServerSpellList = serverList, ClientSpellList = clientList, SpellImageList = imageList });

        // There are pickups for spells 1 to 3 only.
        CollectableSpell[] pickups = new[] { "FireballPickup", "DoubleJumpPickup", "ThiefBanePickup" }.Select(name =>
        {
            GameObject pickup = Prefab(name, networked: true);
            pickup.Add<SphereCollider>(new { isTrigger = true, radius = 0.5f });
            pickup.Add<MeshRenderer>();
            return pickup.Add<CollectableSpell>();
        }).ToArray();
        // Up to 5 pickups are placed within x -12 to 12 and z 4 to 14, ahead of the spawn points
        // at z 0, with rays starting from y 120 against the Ground layer.
        Networked("CollectableSpellSpawner").Add<CollectableSpellSpawner>(new
        {
            spellPrefabList = pickups, maxSpells = 5, raycastStartHeight = 120f, xSpawnRange = new Vector2(-12, 12), zSpawnRange = new Vector2(4, 14),
            groundLayer = (LayerMask)LayerMask.GetMask("Ground"), collisionLayer = (LayerMask)LayerMask.GetMask("Default"),
        });

        // The turret sits in the lobby corner at (-18, 100, -16), turned 90 degrees about y. Its
        // bolt prefab has index 0, no movement and speed 0, while the turret itself is given
        // spellSpeed 10 and a 10 second interval.
        Turret = Make("Turret", new Vector3(-18, 100, -16)).Add<CastSpellInDirectionAtIntervals>(new { spell = Spell("TurretBolt", 0, SpellMovement.none, 0, 4f, true), spellSpeed = 10f, shootingInterval = 10f });
        Turret.transform.rotation = Quaternion.Euler(0, 90, 0);
        // The bolt prefab is read back from the turret's field to add its damage component.
        GameObject bolt = Wiring.Peek<GameObject>(Turret, "spell");
        bolt.Add<SpellDealDamageOnContact>(new { spell = bolt.GetComponent<Spell>(), damage = 10 });
    }

    private void BuildLobby()
    {
        GameObject coin = Prefab("Coin", networked: true);
        coin.Add<SphereCollider>(new { isTrigger = true, radius = 0.5f });
        // The coin's mesh renderer is created inline and stored into the RespawningCoin's field.
        coin.Add<RespawningCoin>(new { meshRenderer = coin.Add<MeshRenderer>() });
        // Up to 6 coins worth 10 each spawn within x -12 to 12 and z -12 to -4, behind the spawn
        // points.
        Networked("CoinSpawner").Add<CoinSpawner>(new
        {
            coinPrefab = coin.GetComponent<RespawningCoin>(), maxCoins = 6, coinValue = 10, raycastStartHeight = 120f,
            xSpawnRange = new Vector2(-12, 12), zSpawnRange = new Vector2(-12, -4),
            groundLayer = (LayerMask)LayerMask.GetMask("Ground"), collisionLayer = (LayerMask)LayerMask.GetMask("Default"),
        });

        // The spikes are a 3x1x3 trigger on the lobby's left side that deals 50 damage on contact.
        Spikes = Networked("Spikes", new Vector3(-10, 99.5f, 6));
        Spikes.Add<BoxCollider>(new { isTrigger = true, size = new Vector3(3, 1, 3) });
        Spikes.Add<DealDamageOnContact>(new { damage = 50 });
        Spikes.Add<MeshRenderer>();

        // The cannon is a plain scene object without a NetworkObject, pitched -30 degrees about x,
        // with power 12 and recovery 0.8 s.
        Cannon = Make("Cannon", new Vector3(10, 100, 6));
        Cannon.transform.rotation = Quaternion.Euler(-30, 0, 0);
        Cannon.Add<BoxCollider>(new { isTrigger = true, size = new Vector3(2, 2, 2) });
        Cannon.Add<Cannon>(new { cannonClip = Clip("CannonSound"), recoveryTime = 0.8f, cannonPower = 12f });
    }

    private void BuildRace()
    {
        GameObject zone = Networked("ReadyZone", new Vector3(100, 101, 100));
        zone.layer = LayerMask.NameToLayer("Zone");
        // The ready zone trigger spans x 94 to 106, y 99 to 103 and z 94 to 106 at the race start.
        // It is on the Zone layer, so spells pass through it.
        PlayersInZoneManager zoneManager = zone.Add<PlayersInZoneManager>(new { boxCollider = zone.Add<BoxCollider>(new { isTrigger = true, size = new Vector3(12, 4, 12) }) });
        GameObject borders = Prefab("MapBorders", networked: true);
        borders.Add<MeshRenderer>();
        // MapBordersSpawner gets the zone manager and a networked borders prefab.
        zone.Add<MapBordersSpawner>(new { zoneManager, MapBorders = borders });

        GameObject keys = Prefab("HouseKeys", networked: true);
        keys.Add<BoxCollider>(new { isTrigger = true, size = new Vector3(1.5f, 1.5f, 1.5f) });
        keys.Add<HouseKeys>(new { meshRenderer = keys.Add<MeshRenderer>(), keyLights = keys.Add<Light>() });
        // The keys are spawned at (100, 100, 160), near the far end of the race ground.
        Networked("HouseKeysSpawner").Add<HouseKeysSpawner>(new { houseKeys = keys.GetComponent<HouseKeys>(), keysSpawnpoint = Make("KeysSpawnpoint", new Vector3(100, 100, 160)).transform });

        GameObject thief = Prefab("Thief", networked: true);
        thief.Add<NetworkTransform>();
        Rigidbody thiefBody = thief.Add<Rigidbody>(new { mass = 5f, drag = 2f });
        thief.Add<CapsuleCollider>(new { radius = 0.4f, height = 1.6f });
        NavMeshAgent agent = thief.Add<NavMeshAgent>();
        GameObject detection = Make("DetectionRange", Vector3.zero, thief.transform);
        GameObject attack = Make("AttackRange", Vector3.zero, thief.transform);
        // Both range spheres are triggers on the Zone layer, so spells pass through them and
        // queries ignore them.
        detection.layer = attack.layer = LayerMask.NameToLayer("Zone");
        ThiefAI thiefAI = thief.Add<ThiefAI>(new
        {
            Agent = agent, rb = thiefBody,
            DetectionRange = detection.Add<SphereCollider>(new { isTrigger = true, radius = 5f }),
            AttackRange = attack.Add<SphereCollider>(new { isTrigger = true, radius = 1.2f }),
        });
        detection.Add<DefineObjectiveOnContact>(new { thiefAI });
        attack.Add<EnemyKnockbackOnContact>(new { thiefAI, knockbackPower = 10, knockbackRecoveryTime = 0.5f });
        attack.Add<StealCoinOnContact>(new { stolenCoinAnimation = Effect("StolenCoinEffect", 1f), StealAmount = 10 });
        // The patrol points form a rectangle spanning x 96 to 106 and z 118 to 135, and the thief
        // spawns inside it at (104, 99.8, 125).
        Vector3[] patrol = { new(96, 99.8f, 118), new(106, 99.8f, 118), new(106, 99.8f, 135), new(96, 99.8f, 135) };
        Networked("ThiefSpawner").Add<ThiefSpawner>(new
        {
            ThiefPrefab = thief, spawnPoint = Make("ThiefSpawnpoint", new Vector3(104, 99.8f, 125)).transform,
            ControlPoints = patrol.Select((p, i) => Make($"ThiefControlPoint{i}", p).transform).ToList(),
        });

        // The log's damage lives on its 8-unit-wide Trunk child, which RotateChild turns, while
        // MoveTowardsPositions moves the log at speed 3.
        GameObject log = Prefab("KillerLog", networked: true);
        GameObject trunk = Make("Trunk", Vector3.zero, log.transform);
        trunk.Add<BoxCollider>(new { isTrigger = true, size = new Vector3(8, 1, 1) });
        trunk.Add<DealDamageOnContact>(new { damage = 100 });
        trunk.Add<MeshRenderer>();
        MoveTowardsPositions mover = log.Add<MoveTowardsPositions>(new { Speed = 3f, networkTransform = log.Add<NetworkTransform>() });
        log.Add<RotateChild>(new { rotatingChild = trunk, parent = mover });
        // The log starts at z 150, and its waypoints at z 140 then 128 lead back toward the race
        // start.
        Networked("KillerLogSpawner").Add<KillerLogSpawner>(new
        {
            LogPrefab = log, logSpawnpoint = Make("LogSpawnpoint", new Vector3(100, 100, 150)).transform,
            logPositions = new List<GameObject> { Make("LogWaypoint0", new Vector3(100, 100, 140)), Make("LogWaypoint1", new Vector3(100, 100, 128)) },
        });
    }
}
