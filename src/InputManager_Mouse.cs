/*
 * Holds swipe and tilt thresholds for pointer input and exposes itself through a static instance
 * set in Awake. Start sizes the thresholds from the screen, and CancelSwipe clears the swipe state
 * and asks the game to cancel its tilt.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputManager_Mouse : MonoBehaviour
{
    public static InputManager_Mouse Instance;

    private Vector2 fingerStartPos = Vector2.zero;
    private float fingerStartTime;

    private MoveDirection currentTiltDirection = MoveDirection.EMPTY;
    private float minTiltDist = 50f;
    private float maxTiltDist = 250f;
    private float maxTiltToCellSize = 0.75f; //between 0 and 1
    private bool tiltDirectionConfirmed = false;

    private float minSwipeDist = 50f;
    private float maxSwipeTime = 5f;
    private bool isSwipe = false;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        UpdateParams();
    }

    private void UpdateParams()
    {
        // Thresholds scale with the shorter screen side. For 1080x1920 that side is 1080, so the
        // swipe and tilt minimum is 90 pixels and the tilt maximum is 540.
        minSwipeDist = Mathf.Min(Screen.height, Screen.width) / 12f;
        minTiltDist = minSwipeDist;

        maxTiltDist = Mathf.Min(Screen.height, Screen.width) / 2f;
        tiltDirectionConfirmed = false;

    }

    public void CancelSwipe()
    {
        isSwipe = false;
        currentTiltDirection = MoveDirection.EMPTY;
        tiltDirectionConfirmed = false;
        GameManager.Instance.TiltCancel();
    }

}
