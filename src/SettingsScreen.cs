/*
 * Manages the sound and music sliders on the settings canvas and plays music and sound effects.
 * Start loads saved volumes from PlayerPrefs, defaulting to 1, into the sliders. Update copies the
 * slider values back every frame and applies the music volume to the camera's AudioSource, and
 * hide writes both volumes to PlayerPrefs. Other scripts play clips through playSound and
 * playMusic so the current volumes apply.
 */
using UnityEngine;

public class SettingsScreen : UIScreen
{

    private GameObject canvas;
    private UnityEngine.UI.Slider soundSlider;
    private UnityEngine.UI.Slider musicSlider;
    private Animator animator;

    //keys
    private string soundKey = "sound";
    private string musicKey = "music";

    //Settings values 
    private float soundVolume = 1f;
    private float musicVolume = 1f;

    //game music
    private AudioSource musicAudioSource;

    // Use this for initialization
    void Start()
    {
        canvas = GameObject.Find("SettingsCanvas");
        musicAudioSource = GameObject.Find("Main Camera").GetComponent<AudioSource>();        
        soundSlider = canvas.transform.Find("SettingsPanel/SoundSlider").GetComponent<UnityEngine.UI.Slider>();
        musicSlider = canvas.transform.Find("SettingsPanel/MusicSlider").GetComponent<UnityEngine.UI.Slider>();

        //volumes
        if (PlayerPrefs.HasKey(soundKey))
        {
            soundVolume = PlayerPrefs.GetFloat(soundKey);
        }
        soundSlider.value = soundVolume;

        if (PlayerPrefs.HasKey(musicKey))
        {
            musicVolume = PlayerPrefs.GetFloat(musicKey);
        }
        musicSlider.value = musicVolume;
        musicAudioSource.volume = musicVolume;
        animator = canvas.GetComponent<Animator>();
    }

    void Update()
    {
        // Slider changes take effect at once but are only persisted when hide calls saveSettings.
        soundVolume = soundSlider.value;
        musicVolume = musicSlider.value;
        musicAudioSource.volume = musicVolume;
    }

    public override void show()
    {
        // Checking for screen
        TouchListener.screen = TouchListener.GameScreen.SETTINGS;

        canvas.GetComponent<Canvas>().enabled = true;
        animator.Play("Settings");
    }

    public override void hide()
    {
        canvas.GetComponent<Canvas>().enabled = false;
        animator.Play("Default");

        //save settings
        saveSettings();
    }

    private void saveSettings()
    {
        PlayerPrefs.SetFloat(soundKey, soundVolume);
        PlayerPrefs.SetFloat(musicKey, musicVolume);
        PlayerPrefs.Save();
    }

    public void playSound(AudioSource audioSource, AudioClip sound)
    {
        // soundVolume scales this one-shot only, leaving the source's own volume unchanged.
        audioSource.PlayOneShot(sound, soundVolume);
    }

    public void playMusic(AudioClip music)
    {
        musicAudioSource.clip = music;
        // Play restarts from the beginning even when the same clip is already playing.
        musicAudioSource.Play();
    }
}
