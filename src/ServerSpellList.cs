using UnityEngine;

[CreateAssetMenu(fileName = "NewServerSpellList", menuName = "Server Spell List")]
public class ServerSpellList : ScriptableObject
{
    [SerializeField] private GameObject[] serverProjectilePrefabs;

    /// <summary>
    /// Indexes match ClientSpellList, so the server and clients spawn the same spell.
    /// </summary>
    public GameObject GetServerSpellGameObject(int spellIndex)
    {
        return serverProjectilePrefabs[spellIndex];
    }
}
