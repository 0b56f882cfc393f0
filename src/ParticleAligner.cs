/*
 * Makes newly emitted particles match the player's facing by copying the player's Y euler angle
 * into the particle system's start rotation every frame.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleAligner : MonoBehaviour
{
    [SerializeField]
    private Transform playerTransform;
    private ParticleSystem.MainModule psMain;

    private void Start()
    {
        psMain = GetComponent<ParticleSystem>().main;
    }


    // Update is called once per frame
    private void Update()
    {
        // startRotation takes radians, so a yaw of 90 degrees becomes about 1.571.
        float rotation = playerTransform.eulerAngles.y * Mathf.Deg2Rad;
        psMain.startRotation = rotation;
    }
}
