/*
 * Spawns prefab at this object's last position and rotation when it is destroyed, except while its
 * scene is unloading.
 */
using UnityEngine;

public class SpawnOnDestroy : MonoBehaviour
{
    [SerializeField]
    private GameObject prefab;

    private void OnDestroy()
    {
        if(!gameObject.scene.isLoaded) return;

        Instantiate(prefab, transform.position, transform.rotation);
    }
}
