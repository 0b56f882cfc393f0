/*
 * Connects three volume sliders to exposed audio mixer parameters and remembers their settings
 * between sessions. Start restores the saved levels, defaulting to 0.8, and applies them through
 * the same setters the sliders use. Each setter converts the linear level to decibels, saves it
 * and shows it as a percentage.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using TMPro;

public class SoundMixerManager : MonoBehaviour
{
    [Header("Audio Mixer")]
    [SerializeField] private AudioMixer audioMixer;

    [Header("References")]
    [SerializeField] private Slider masterSlider;
    [SerializeField] private Slider musicSlider;
    [SerializeField] private Slider sfxSlider;
    [SerializeField] private TMP_Text masterText;
    [SerializeField] private TMP_Text musicText;
    [SerializeField] private TMP_Text sfxText;

    private void Start()
    {
        masterSlider.value = PlayerPrefs.GetFloat("MasterVolume", 0.8f);
        musicSlider.value = PlayerPrefs.GetFloat("MusicVolume", 0.8f);
        sfxSlider.value = PlayerPrefs.GetFloat("SoundEffectsVolume", 0.8f);

        // Applying the loaded values also writes them back to PlayerPrefs.
        SetMasterVolume(masterSlider.value);
        SetMusicVolume(musicSlider.value);
        SetSFXVolume(sfxSlider.value);
    }

    public void SetMasterVolume(float level)
    {
        // Converts the linear level to decibels: 0.8 gives 20 × log10(0.8) ≈ -1.9 dB, 1 gives 0
        // dB, and 0 gives negative infinity.
        audioMixer.SetFloat("MasterVolume", Mathf.Log10(level) * 20);
        PlayerPrefs.SetFloat("MasterVolume", level);
        PlayerPrefs.Save();
        UpdateVolumeText(masterText, level);
    }

    public void SetMusicVolume(float level)
    {
        audioMixer.SetFloat("MusicVolume", Mathf.Log10(level) * 20);
        PlayerPrefs.SetFloat("MusicVolume", level);
        PlayerPrefs.Save();
        UpdateVolumeText(musicText, level);
    }

    public void SetSFXVolume(float level)
    {
        audioMixer.SetFloat("SoundEffectsVolume", Mathf.Log10(level) * 20);
        PlayerPrefs.SetFloat("SoundEffectsVolume", level);
        PlayerPrefs.Save();
        UpdateVolumeText(sfxText, level);
    }

    private void UpdateVolumeText(TMP_Text text, float level)
    {
        // The text shows a whole percentage: 0.8 becomes 80.
        int percentage = Mathf.RoundToInt(level * 100);
        text.text = $"{percentage}";
    }
}
