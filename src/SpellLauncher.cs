/*
 * Drives casting for one player. When the owner presses fire, the player is reloaded and the game
 * is past its starting state, it asks the server to cast and spawns a local cosmetic copy at once.
 * The server checks the inventory, creates the authoritative projectile and tells the other
 * clients to spawn their own copies. It then removes a collected spell after use. Index 0 is the
 * spell available without an inventory entry.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.EventSystems;

public class SpellLauncher : NetworkBehaviour
{
    [Header("References")]
    [SerializeField] private WizardPlayer player;
    [SerializeField] private InputReader inputReader;
    [SerializeField] private Transform spellSpawnPoint;
    [SerializeField] private CoinWallet wallet;
    [SerializeField] private ParticleSystem spellFiredParticles;
    [SerializeField] private Collider playerCollider;
    [SerializeField] private PlayerAiming playerAiming;
    [SerializeField] private PlayerSpellInventory playerSpellInventory;

    [Header("Settings")]
    [SerializeField] private float spellSpeed;
    [SerializeField] private float fireRate;
    [SerializeField] private float muzzleFlashDuration;

    private float muzzleFlashTimer;
    /// <summary>
    /// Refreshed every owner frame so that presses arriving while the pointer is over UI can be
    /// ignored.
    /// </summary>
    private bool isPointerOverUI;
    private Vector3 rotationOffset = new(0, 90, 0);
    private bool shouldFire;

    public override void OnNetworkSpawn()
    {
        if (!IsOwner) return;
        inputReader.PrimaryFireEvent += HandlePrimaryFire;
    }

    public override void OnNetworkDespawn()
    {
        if (!IsOwner) return;
        inputReader.PrimaryFireEvent -= HandlePrimaryFire;
    }

    /// <summary>
    /// A press over UI is dropped, but a release always passes through, so firing can stop even
    /// with the pointer over UI.
    /// </summary>
    private void HandlePrimaryFire(bool shouldFire)
    {
        if (shouldFire)
        {
            if (isPointerOverUI) return;
        }

        this.shouldFire = shouldFire;
    }

    private void Update()
    {
        // Runs on every instance, because non-owners also show the flash through the client RPC.
        if (muzzleFlashTimer > 0f)
        {
            muzzleFlashTimer -= Time.deltaTime;

            if (muzzleFlashTimer <= 0f) StopParticles();
        }

        if (!IsOwner) return;
        isPointerOverUI = EventSystem.current.IsPointerOverGameObject();

        if (!shouldFire || !playerAiming.IsReloaded) return;

        if (GameStateManager.Instance.gameState.Value == GameState.GameStarting) return;

        // The reload is used up before the inventory check, so a refused cast still spends it.
        playerAiming.SetIsReloadedToFalse();

        int spellSelected = playerSpellInventory.SpellIndexInListsSelected.Value;

        // Index 0 is always allowed; any other index must be in the inventory.
        if (spellSelected != 0 && !playerSpellInventory.SpellsInPossesion.Exists(spell => spell.SpellIndexInLists == spellSelected))
        {
            Debug.LogWarning("El jugador no tiene el hechizo seleccionado en su inventario.");
            return;
        }

        // The owner spawns its own copy here without waiting for the server.
        PrimaryFireServerRpc(spellSpawnPoint.position, spellSpawnPoint.forward, spellSelected);
        SpawnDummySpell(spellSpawnPoint.position, spellSpawnPoint.forward, player.TeamIndex.Value, spellSelected, OwnerClientId);
    }

    /// <summary>
    /// A ServerRpc requires ownership by default, so only the owning client can fire for this
    /// player.
    /// </summary>
    [ServerRpc]
    private void PrimaryFireServerRpc(Vector3 spawnPos, Vector3 direction, int spellSelected, ServerRpcParams serverRpcParams = default)
    {
        if (NetworkManager is null || !NetworkManager.IsListening) return;

        // Repeated here so the cast is judged by the server's own inventory state.
        if (spellSelected != 0 && !playerSpellInventory.SpellsInPossesion.Exists(spell => spell.SpellIndexInLists == spellSelected))
        {
            Debug.LogWarning($"(Servidor) El hechizo seleccionado {spellSelected} no existe en el inventario.");
            return;
        }

        GameObject projectile = Instantiate(playerSpellInventory.ServerSpellList.GetServerSpellGameObject(spellSelected), spawnPos, Quaternion.identity);

        projectile.transform.forward = ApplyOffsetRotation(direction);

        // Para que el cliente no choque con sus hechizos:
        Physics.IgnoreCollision(playerCollider, projectile.GetComponent<Collider>());

        // The RPC sender id, not OwnerClientId, names the caster passed to Spell.Initialize.
        ulong clientId = serverRpcParams.Receive.SenderClientId;

        if(projectile.TryGetComponent(out Spell spell))
        {
            spell.Initialize(player.TeamIndex.Value, clientId);
        }
        
        Debug.Log($"(Servidor) El jugador {clientId} ha casteado el hechizo {spellSelected}.");

        // Other clients draw the same shot with their client-side prefab.
        SpawnDummySpellClientRpc(spawnPos, direction, player.TeamIndex.Value, spellSelected, clientId);

        // Index 0 is never removed; other indices are removed only if still present.
        if (spellSelected != 0)
        {
            if (playerSpellInventory.SpellsInPossesion.Exists(spell => spell.SpellIndexInLists == spellSelected))
            {
                playerSpellInventory.RemoveSpellFromInventory(spellSelected);
            }
        }
    }


    [ClientRpc]
    private void SpawnDummySpellClientRpc(Vector3 spawnPos, Vector3 direction, int teamIndex, int spellSelected, ulong ownerClientId)
    {
        if (NetworkManager is null || !NetworkManager.IsListening) return;
        // The owner already spawned its copy in Update, so skipping here avoids a second one.
        if (IsOwner) return;

        SpawnDummySpell(spawnPos, direction, teamIndex, spellSelected, ownerClientId);
    }


    private void SpawnDummySpell(Vector3 spawnPos, Vector3 direction, int teamIndex, int spellSelected, ulong ownerClientId)
    {
        ActivateParticles();
        // Each shot restarts the flash timer, so rapid fire keeps the particles running until
        // muzzleFlashDuration after the last shot.
        muzzleFlashTimer = muzzleFlashDuration;

        GameObject projectile = Instantiate(playerSpellInventory.ClientSpellList.GetClientSpellGameObject(spellSelected), spawnPos, Quaternion.identity);

        projectile.transform.forward = ApplyOffsetRotation(direction);

        // Para que el cliente no choque con sus hechizos:
        Physics.IgnoreCollision(playerCollider, projectile.GetComponent<Collider>());

        if (projectile.TryGetComponent(out Spell spell))
        {
            spell.Initialize(teamIndex, ownerClientId);
        }
    }

    /// <summary>
    /// Yaws the direction by rotationOffset: with (0,90,0), forward (0,0,1) becomes (1,0,0).
    /// </summary>
    private Vector3 ApplyOffsetRotation(Vector3 direction)
    {
        return Quaternion.Euler(rotationOffset) * direction;
    }

    private void ActivateParticles()
    {
        if (spellFiredParticles == null) return;

        // Play is skipped while already emitting, so repeated shots do not restart the effect.
        if (!spellFiredParticles.isEmitting)
        {
            spellFiredParticles.Play();
        }
    }

    private void StopParticles()
    {
        if (spellFiredParticles == null) return;

        if (spellFiredParticles.isPlaying)
        {
            spellFiredParticles.Stop();
        }
    }
}
