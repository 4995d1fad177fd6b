using UnityEngine;

/// <summary>
/// Shows whether the sound is on.
/// </summary>
public class ButtonToggleAudio : MonoBehaviour
{
    public GameObject iconOn;
    public GameObject iconOff;

    public void Refresh()
    {
        bool soundOn = !AudioManager.Instance.audioSource.mute;
        iconOn.SetActive(soundOn);
        iconOff.SetActive(!soundOn);
    }
}
