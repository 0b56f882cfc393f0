/*
 * Stores team colors as an asset; GetPlayerColor indexes the array directly, so an index outside
 * it throws IndexOutOfRangeException.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewTeamColorLookup", menuName = "Team Color Lookup")]
public class PlayerColorLookup : ScriptableObject
{
    [SerializeField] private Color[] teamColors;

    public Color GetPlayerColor(int colorIndex)
    {
        return teamColors[colorIndex];
    }
}
