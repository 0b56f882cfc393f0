/*
 * Plays one clip, picked at random from the list, once at startup, attached to this object.
 */
using UnityEngine;

public class GenerateAudioSource : MonoBehaviour
{
    [SerializeField] private AudioClip[] fxClip;

    private void Start()
    {
        SoundFXManager.instance.PlayRandomSoundFXClip(fxClip, transform, 1f);
    }
}
