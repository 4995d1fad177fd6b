using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;

    public AudioSource audioSource;
    public AudioClip[] clips;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Plays the clip of that name once; an unknown name is only logged.
    /// </summary>
    public void PlaySound(string clipName)
    {
        foreach (AudioClip clip in clips)
        {
            if (clip.name == clipName)
            {
                audioSource.PlayOneShot(clip);
                return;
            }
        }

        Quasarlog.Log("Sound not found: " + clipName);
    }
}
