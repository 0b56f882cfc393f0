/*
 * For the owning player only, mirrors the spell inventory as a row of SpellItemDisplay children
 * under SpellSelectionEntityHolder. An inventory change rebuilds the row to fit the spell list: it
 * reuses existing children, creates missing ones from the prefab and destroys extras. A selection
 * change moves the highlight from lastSelection to the new index, so lastSelection is the state
 * both paths share.
 */
using System.Collections.Generic;
using TMPro;
using Unity.Netcode;
using UnityEngine;

public class UISpellSelector : NetworkBehaviour
{
    [SerializeField]
    private Transform SpellSelectionEntityHolder;
    [SerializeField]
    private PlayerSpellInventory playerSpellInventory;

    private int lastSelection = 0;

    [SerializeField]
    private SpellItemDisplay spellItemPrefab;

    public override void OnNetworkSpawn()
    {
        // Non-owners never subscribe, so their row stays empty; the direct call fills the row with
        // the spells held at spawn.
        if (!IsOwner) return;

        playerSpellInventory.ChangeInInventoryEvent += HandleInventoryChangedEvent;
        playerSpellInventory.SpellIndexInListsSelectedChangedEvent += HandleSpellIndexChangedEvent;
        HandleInventoryChangedEvent();
    }

    public override void OnNetworkDespawn()
    {
        if (!IsOwner) return;

        playerSpellInventory.SpellIndexInListsSelectedChangedEvent -= HandleSpellIndexChangedEvent;
        playerSpellInventory.ChangeInInventoryEvent -= HandleInventoryChangedEvent;
    }

    private void HandleInventoryChangedEvent()
    {
        List<Spell> spells = playerSpellInventory.SpellsInPossesion;
        // Keeps the highlighted index inside a shorter list: with index 4 and three spells left,
        // Clamp(4, 0, 2) gives 2.
        lastSelection = Mathf.Clamp(lastSelection, 0, spells.Count - 1);

        // Make the display match the amount of spells the player has
        for (int i = spells.Count; i < SpellSelectionEntityHolder.childCount; i++)
        {
            Destroy(SpellSelectionEntityHolder.GetChild(i).gameObject);
        }

        // Update the items in the inventory
        for (int i = 0; i < spells.Count; i++)
        {
            Spell spell = spells[i];

            // An existing slot at this index is reused; otherwise a new one is created as the
            // holder's last child, which is index i.
            if(i < SpellSelectionEntityHolder.childCount)
            {
                SpellItemDisplay currentItem = SpellSelectionEntityHolder.GetChild(i).GetComponent<SpellItemDisplay>();
                UpdateSpellItemDisplay(currentItem, spell, i);
            }
            else
            {
                SpellItemDisplay newItem = Instantiate(spellItemPrefab, SpellSelectionEntityHolder);
                UpdateSpellItemDisplay(newItem, spell, i);
            }
        }
    }

    private void UpdateSpellItemDisplay(SpellItemDisplay item, Spell spell, int index)
    {
        item.spellImage.sprite = spell.SpellImage;
        // Key labels are 1-based, so slot 0 shows "1".
        item.keyBindText.text = (index + 1).ToString();
        item.ShowIndicator(index == lastSelection);
    }

    private void HandleSpellIndexChangedEvent(int selectedSpell)
    {
        // Both indices are checked against the child count because GetChild throws when out of
        // range; an invalid index logs a warning and leaves the highlight and lastSelection
        // unchanged.
        if (selectedSpell < 0 || selectedSpell >= SpellSelectionEntityHolder.childCount)
        {
            Debug.LogWarning($"Selected index out of range: {selectedSpell}");
            return;
        }

        if(lastSelection < 0 || lastSelection >= SpellSelectionEntityHolder.childCount)
        {
            Debug.LogWarning($"Last index out of range: {lastSelection}");
            return;
        }

        GameObject currentSpellItem = SpellSelectionEntityHolder.GetChild(selectedSpell).gameObject;

        if (currentSpellItem.TryGetComponent(out SpellItemDisplay selectedItem))
        {
            selectedItem.ShowIndicator(true);
        }

        GameObject lastSpellItem = SpellSelectionEntityHolder.GetChild(lastSelection).gameObject;

        if (lastSpellItem.TryGetComponent(out SpellItemDisplay lastItem))
        {
            lastItem.ShowIndicator(false);
        }

        // Remembered so the next selection change can clear this highlight.
        lastSelection = selectedSpell;
    }
}
