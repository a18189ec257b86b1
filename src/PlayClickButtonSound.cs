using UnityEngine;

public class PlayClickButtonSound : MonoBehaviour
{
    private AudioSource audioSource;
    private SettingsScreen settings;
	// Use this for initialization
	void Start ()
    {
        audioSource = gameObject.GetComponent<AudioSource>();
        settings = GameObject.Find("SettingsCanvas").GetComponent<SettingsScreen>();
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void play()
    {
        settings.playSound(audioSource, audioSource.clip);
    }
}
