/*
 * Plays one-shot sound effects by cloning a template AudioSource under a given transform, starting
 * the clip and destroying the clone once the clip's length has passed. The first instance to run
 * Awake becomes the static access point.
 */
using UnityEngine;

public class SoundFXManager : MonoBehaviour
{
    public static SoundFXManager instance;
    [SerializeField] private AudioSource soundFXObject;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void PlayRandomSoundFXClip(AudioClip[] audioClip, Transform parent, float volume)
    {
        // Integer Random.Range excludes its maximum, so a three-clip array yields index 0, 1 or 2.
        int rand = Random.Range(0, audioClip.Length);
        AudioSource audioSource = Instantiate(soundFXObject, parent);
        audioSource.clip = audioClip[rand];
        audioSource.volume = volume;
        audioSource.Play();
        float clipLen = audioSource.clip.length;
        Destroy(audioSource.gameObject, clipLen);
    }

    public void PlaySoundFXClip(AudioClip audioClip, Transform parent, float volume)
    {
        AudioSource audioSource = Instantiate(soundFXObject, parent);
        audioSource.clip = audioClip;
        audioSource.volume = volume;
        audioSource.Play();
        float clipLength = audioSource.clip.length;
        Destroy(audioSource.gameObject, clipLength);
    }
}
