/*
 * Tracks one player's spells as a list of Spell components, seeded with list entry 0 on every
 * instance at spawn, plus a networked index of the selected spell. The owner's number keys pick a
 * slot, which is turned into the spell's list index and sent to the server. The server checks that
 * index against its own list and writes it to the network variable, whose change handler raises
 * SpellIndexInListsSelectedChangedEvent and updates the in-hand image on clients. Additions are
 * made on the server and then repeated on the owner through a client RPC, and removals follow the
 * same pattern.
 */
using System;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

public class PlayerSpellInventory : NetworkBehaviour
{
    
    [Header("References")]
    [SerializeField] private PlayerAudio playerAudio;
    [SerializeField] private InputReader inputReader;
    [SerializeField] private Canvas spellOnHandCanvas;
    [SerializeField] private Image spellOnHandImage;
    public ServerSpellList ServerSpellList;
    public ClientSpellList ClientSpellList;
    public SpellImageList SpellImageList;
    /// <summary>
    /// Set by the escape input; while true, number keys are ignored.
    /// </summary>
    private bool isEscapeToggled = false;

    [Header("State")]
    public NetworkVariable<int> SpellIndexInListsSelected = new NetworkVariable<int>(0);
    public List<Spell> SpellsInPossesion = new List<Spell>();
    /// <summary>
    /// Cap checked by both the server add and the owner's mirrored add.
    /// </summary>
    int MaxSpellsInInventory = 4;

    public override void OnNetworkSpawn()
    {

        if (IsClient)
        {
            SpellIndexInListsSelected.OnValueChanged += HandleChangeInSpellSelected;
            // Applies the value already held at spawn right away, passing 0 as the previous value,
            // so the canvas matches it without waiting for a change.
            HandleChangeInSpellSelected(0, SpellIndexInListsSelected.Value);

        }

        if (IsServer)
        {
            SpellIndexInListsSelected.Value = 0;
        }

        SpellsInPossesion.Clear();
        // Runs on server and clients alike, so every list starts with the same first spell. Later
        // entries stay aligned only on the server and the owner.
        Spell greenFlameSpell = ServerSpellList.GetServerSpellGameObject(0).GetComponent<Spell>();
        greenFlameSpell.SpellImage = SpellImageList.GetSpellImage(0);
        SpellsInPossesion.Add(greenFlameSpell);


        // Input handlers and the first inventory refresh belong to the owner alone.
        if (!IsOwner) { return; }
        ChangeInInventoryEvent?.Invoke();
        inputReader.NumberPressedEvent += HandleSpellSelection;
        inputReader.EscapeEvent += HandleEscapeEvent;
    }
    public event Action<int> SpellIndexInListsSelectedChangedEvent;
    public event Action ChangeInInventoryEvent;

    private void OnTriggerEnter(Collider col)
    {
        if(!IsOwner) { return; }
        if (col.TryGetComponent(out CollectableSpell collectableSpell))
        {
            // The owner triggers collection. Any add to the inventory reaches this class through
            // the server's AddSpellToInventory.
            collectableSpell.Collect(OwnerClientId);
        }
    }

    private void HandleSpellSelection(int spellSelected)
    {
        if (isEscapeToggled) { return; }

        // The key is a slot in SpellsInPossesion. With two spells held, slots 0 and 1 pass, and
        // slot 2 only logs a warning.
        if (spellSelected < 0 || spellSelected >= SpellsInPossesion.Count)
        {
            Debug.LogWarning("Índice de hechizo seleccionado fuera de rango.");
            return;
        }

        // Obtenemos el índice real del spell en la lista (no en SpellsInPossesion)
        int spellRealIndex = SpellsInPossesion[spellSelected].SpellIndexInLists;

        // Enviamos el índice real al servidor
        UpdateSelectedSpellServerRpc(spellRealIndex);
    }

    [ServerRpc]
    private void UpdateSelectedSpellServerRpc(int newSpellIndex)
    {
        if (NetworkManager == null || !NetworkManager.IsListening) { return; }
        // The server accepts only an index for a spell in its own list, so a client cannot select
        // a spell the server never added.
        if (!SpellsInPossesion.Exists(spell => spell != null && spell.SpellIndexInLists == newSpellIndex)) { return; }
        SpellIndexInListsSelected.Value = newSpellIndex;
    }

    private void HandleChangeInSpellSelected(int previousValue, int newValue)
    {
        // Yields -1 when this instance's list lacks the spell. Non-owner clients only hold entry
        // 0, so any other selection gives -1 there.
        int spellSelected = SpellsInPossesion.FindIndex(spell => spell.SpellIndexInLists == newValue);
        SpellIndexInListsSelectedChangedEvent?.Invoke(spellSelected);
        // Index 0, the starting spell, hides the in-hand canvas. Any other index shows the image
        // at that index.
        if (newValue == 0)
        {
            spellOnHandCanvas.enabled = false;
            return;
        }
        spellOnHandCanvas.enabled = true;
        spellOnHandImage.sprite = SpellImageList.GetSpellImage(newValue);
    }


    public void AddSpellToInventory(int spellIndex)
    {
        if (!IsServer) { return; }
        if (SpellsInPossesion.Count >= MaxSpellsInInventory)
        {
            return;
        }
        Spell spell = ServerSpellList.GetServerSpellGameObject(spellIndex).GetComponent<Spell>();

        // Duplicates are detected by component reference, since the same list index always
        // resolves to the same ServerSpellList object.
        if (!SpellsInPossesion.Contains(spell))
        {
            spell.SpellImage = SpellImageList.GetSpellImage(spellIndex);
            SpellsInPossesion.Add(spell);
            Debug.Log($"Hechizo {spellIndex} añadido al inventario del jugador {OwnerClientId}.");

            // On a host the owner's client RPC finds the spell already in this same list and skips
            // it, so the sound is played here instead.
            if (IsOwner)
            {
                playerAudio.PlayAddedToInventoryAudioClip();
            }

            ChangeInInventoryEvent?.Invoke();
            NotifyClientSpellAddedClientRpc(spellIndex);
        }
        else
        {
            Debug.LogWarning($"El hechizo {spellIndex} ya está en el inventario.");
        }
    }
    [ClientRpc]
    private void NotifyClientSpellAddedClientRpc(int spellIndex)
    {
        if (NetworkManager == null || !NetworkManager.IsListening) { return; }
        if(!IsOwner) { return; }

        // The owner applies the same cap and duplicate check, so its list matches the server's
        // while both started aligned.
        if 
        (
            SpellsInPossesion.Count >=MaxSpellsInInventory
        ) 
        {
            return;
        }

        Spell spell = ServerSpellList.GetServerSpellGameObject(spellIndex).GetComponent<Spell>();
        if (!SpellsInPossesion.Contains(spell))
        {
            spell.SpellImage = SpellImageList.GetSpellImage(spellIndex);
            SpellsInPossesion.Add(spell);
            playerAudio.PlayAddedToInventoryAudioClip();
            ChangeInInventoryEvent?.Invoke();
            Debug.Log($"(Cliente) Hechizo con índice {spellIndex} añadido a mi inventario.");
        }
    }

    public void RemoveSpellFromInventory(int spellIndex)
    {
            // Looks up by list index, not by slot.
            Spell spellToRemove = SpellsInPossesion.Find(spell => spell.SpellIndexInLists == spellIndex);

            if (spellToRemove != null)
            {
                SpellsInPossesion.Remove(spellToRemove);
                Debug.Log($"Hechizo {spellIndex} eliminado del inventario.");
                // Resetting to 0 sends selection back to the starting spell, which hides the
                // in-hand image through the change handler.
                SpellIndexInListsSelected.Value = 0;
                ChangeInInventoryEvent?.Invoke();

                Debug.Log($"Notificando a los clientes que el hechizo {spellIndex} ha sido eliminado.");
                NotifyClientSpellRemovedClientRpc(spellIndex);
            }
            else
            {
                Debug.LogWarning($"No se encontró el hechizo {spellIndex} en el inventario.");
            }
    }

    [ClientRpc]
    private void NotifyClientSpellRemovedClientRpc(int spellIndex)
    {

        if (NetworkManager == null || !NetworkManager.IsListening) { return; }
        if(!IsOwner) { return; }

        // Skipped on a host, where the server already removed the spell from this same list.
        Spell spellToRemove = SpellsInPossesion.Find(spell => spell.SpellIndexInLists == spellIndex);
        Debug.Log($"(Cliente) Buscando hechizo {spellIndex} en mi inventario.");

        if (spellToRemove != null)
        {
            SpellsInPossesion.Remove(spellToRemove);
            Debug.Log($"(Cliente) Hechizo {spellIndex} eliminado de mi inventario.");
            ChangeInInventoryEvent?.Invoke();
        }
        else
        {
            Debug.LogWarning($"(Cliente) No se encontró el hechizo {spellIndex} en el inventario.");
        }
    }

    private void HandleEscapeEvent(bool escapeToggled)
    {
        isEscapeToggled = escapeToggled;
    }

    public override void OnNetworkDespawn()
    {
        if (IsClient)
        {
            SpellIndexInListsSelected.OnValueChanged -= HandleChangeInSpellSelected;
        }

        // Runs on every instance. Removing a handler that was never added leaves the event
        // unchanged.
        inputReader.NumberPressedEvent -= HandleSpellSelection;
        inputReader.EscapeEvent -= HandleEscapeEvent;
    }
}
