using UnityEngine;

/// <summary>
/// Shows whether the player is signed in to the leaderboard service.
/// </summary>
public class ButtonToggleGPGS : MonoBehaviour
{
    public GameObject iconSignedIn;
    public GameObject iconSignedOut;

    public void Refresh()
    {
        bool signedIn = Social.localUser.authenticated;
        iconSignedIn.SetActive(signedIn);
        iconSignedOut.SetActive(!signedIn);
    }
}
