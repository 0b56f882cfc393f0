/*
 * Asset that holds the client-side projectile prefabs, looked up by spell index; an index outside
 * the array throws.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewClientSpellList", menuName = "Client Spell List")]
public class ClientSpellList : ScriptableObject
{
    [SerializeField] private GameObject[] clientProjectilePrefabs;

    public GameObject GetClientSpellGameObject(int spellIndex)
    {
        return clientProjectilePrefabs[spellIndex];
    }
}
