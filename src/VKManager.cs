/*
 * Keeps the two visuals in step with the stored flag: InitVK and LogoutVK both end by calling
 * UpdateVKVisuals, which shows exactly one of them.
 */
using UnityEngine;
using Tetraswipe;

/// <summary>
/// Keeps the VK login state, stored in PrefsCenter.VKLoggedIn, and shows it.
/// </summary>
public class VKManager : MonoBehaviour
{
    public static VKManager Instance;

    public GameObject loggedInVisual;
    public GameObject loggedOutVisual;

    void Awake()
    {
        Instance = this;
    }

    public void InitVK(InitData initData)
    {
        UpdateVKVisuals();
    }

    public bool IsLoggedIn()
    {
        return PrefsCenter.VKLoggedIn;
    }

    public void LogoutVK()
    {
        PrefsCenter.VKLoggedIn = false;
        UpdateVKVisuals();
    }

    public void UpdateVKVisuals()
    {
        // Both visuals must be assigned, or this throws.
        loggedInVisual.SetActive(IsLoggedIn());
        loggedOutVisual.SetActive(!IsLoggedIn());
    }
}
