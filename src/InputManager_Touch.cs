/*
 * Turns a single-finger swipe on the game field into a live tilt preview and, on release, a move.
 * A touch that begins inside the field arms the swipe. Each Moved frame picks the dominant axis
 * and sends GameManager a tilt scaled by how far the finger has travelled, locking to one
 * direction once the finger passes the tilt threshold. A release within the time limit and beyond
 * the swipe distance sends MakeAMove, and each failure path clears the state and calls TiltCancel.
 * CancelSwipe lets other code abort in the same way.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputManager_Touch : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one other code reaches.
    /// </summary>
    public static InputManager_Touch Instance;

    private Vector2 fingerStartPos = Vector2.zero;
    private float fingerStartTime;

    private MoveDirection currentTiltDirection = MoveDirection.EMPTY;
    private float minTiltDist = 50f;
    private float maxTiltDist = 250f;
    private float maxTiltToCellSize = 0.75f; //between 0 and 1
    /// <summary>
    /// Becomes true on the first frame the finger passes minTiltDist and stays true until a reset,
    /// so later frames keep the tilt on the recorded axis.
    /// </summary>
    private bool tiltDirectionConfirmed = false;


    private float minSwipeDist = 50f;
    /// <summary>
    /// Seconds a swipe may last from Began. Past this, Moved cancels the swipe and Ended refuses
    /// the move.
    /// </summary>
    private float maxSwipeTime = 2f;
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
        // For a 1080x1920 screen the shorter side is 1080, so swipes and tilts need 90 pixels and
        // the tilt reaches full strength at 540.
        minSwipeDist = Mathf.Min(Screen.height, Screen.width) / 12f;
        minTiltDist = minSwipeDist;

        maxTiltDist = Mathf.Min(Screen.height, Screen.width) / 2f;
        tiltDirectionConfirmed = false;

    }


    // Update is called once per frame
    void Update()
    {
        // Only the first touch is read, and only while the game waits for a move. Touch phases
        // that arrive in any other state are never processed.
        if (GameManager.Instance.GetCurrentGameState() == GameplayState.WaitingForMove && Input.touchCount > 0)
        {
            Touch touch = Input.touches[0];

            switch (touch.phase)
            {
                case TouchPhase.Began:
                    {
                        fingerStartTime = Time.time;                                       //start the timer


                        Vector3 touchStartPosVect3 = touch.position;
                        fingerStartPos = touchStartPosVect3;                               //start of the swipe

                        // GetWorldCorners fills the corners in the order bottom-left, top-left,
                        // top-right, bottom-right. Index 1 is therefore the top-left and index 3
                        // the bottom-right, both projected to screen pixels for comparison with
                        // the touch.
                        RectTransform gameFieldRect = GameManager.Instance.GetGameField().GetComponent<RectTransform>();
                        Vector3[] fieldCorners = new Vector3[4];
                        gameFieldRect.GetWorldCorners(fieldCorners);

                        Vector3 fieldScreenPointLeft = GameManager.Instance.mainCamera.WorldToScreenPoint(fieldCorners[1]);
                        Vector3 fieldScreenPointRight = GameManager.Instance.mainCamera.WorldToScreenPoint(fieldCorners[3]);
                        
                        // Every comparison is strict, so a touch on the edge counts as outside. An
                        // outside touch disarms the swipe and cancels any tilt.
                        if (!(touchStartPosVect3.x>fieldScreenPointLeft.x && touchStartPosVect3.x< fieldScreenPointRight.x && touchStartPosVect3.y< fieldScreenPointLeft.y && touchStartPosVect3.y> fieldScreenPointRight.y))
                        {
                            isSwipe = false; //reset
                            currentTiltDirection = MoveDirection.EMPTY;
                            tiltDirectionConfirmed = false;
                            GameManager.Instance.TiltCancel();
                            break;
                        }
                        


                        // A Began inside the field arms a new swipe and returns the tilt to neutral.
                        isSwipe = true;
                        currentTiltDirection = MoveDirection.EMPTY;
                        GameManager.Instance.TiltReset();
                        tiltDirectionConfirmed = false;

                        break;
                    }
                case TouchPhase.Moved:
                    {

                        if (isSwipe)
                        {
                            MoveDirection swipeMoveDir = MoveDirection.EMPTY;

                            float touchDuringTime = Time.time - fingerStartTime;                                            //check for time
                            float swipeDist = (touch.position - fingerStartPos).magnitude;

                            // A Moved frame at or past maxSwipeTime cancels the swipe instead of
                            // tilting.
                            if (touchDuringTime < maxSwipeTime)
                            {


                                Vector2 swipeVector = (touch.position - fingerStartPos);
                                Vector2 deltaSwipe = Vector2.zero;

                                // The larger component wins, and a tie goes to the vertical axis.
                                // Mathf.Sign returns 1 for zero, so a zero offset reads as UP.
                                if (Mathf.Abs(swipeVector.x) > Mathf.Abs(swipeVector.y))
                                {
                                    deltaSwipe = Vector2.right * Mathf.Sign(swipeVector.x);
                                }
                                else
                                {
                                    deltaSwipe = Vector2.up * Mathf.Sign(swipeVector.y);
                                }

                                // Exactly one component of deltaSwipe is nonzero, so only one of
                                // these two blocks sets swipeMoveDir.
                                if (deltaSwipe.x != 0)
                                {
                                    if (deltaSwipe.x > 0)
                                    {
                                        swipeMoveDir = MoveDirection.RIGHT;

                                    }
                                    else
                                    {
                                        swipeMoveDir = MoveDirection.LEFT;
                                    }
                                }

                                if (deltaSwipe.y != 0)
                                {
                                    if (deltaSwipe.y > 0)
                                    {
                                        swipeMoveDir = MoveDirection.UP;

                                    }
                                    else
                                    {
                                        swipeMoveDir = MoveDirection.DOWN;
                                    }
                                }

                                // Below the threshold the tilt is only a preview, sized by
                                // swipeDist over maxTiltDist and scaled by maxTiltToCellSize. At
                                // 45 pixels with maxTiltDist 540 it is 0.75 × 0.083 ≈ 0.0625.
                                if (swipeDist < minTiltDist)
                                {

                                    if(tiltDirectionConfirmed)
                                    {
                                        float swipePercent = Mathf.Clamp01(swipeDist / maxTiltDist);

                                        Vector2 deltaTilt = Vector2.zero;
                                        switch (currentTiltDirection)
                                        {
                                            case MoveDirection.UP:
                                                {
                                                    deltaTilt = Vector2.up;
                                                    break;
                                                }
                                            case MoveDirection.DOWN:
                                                {
                                                    deltaTilt = Vector2.down;
                                                    break;
                                                }
                                            case MoveDirection.LEFT:
                                                {
                                                    deltaTilt = Vector2.left;
                                                    break;
                                                }
                                            case MoveDirection.RIGHT:
                                                {
                                                    deltaTilt = Vector2.right;
                                                    break;
                                                }
                                            default:
                                                break;
                                        }

                                        // After confirmation only the component along the recorded
                                        // axis is kept. A finger drifting back below the threshold
                                        // can tilt toward either end of that axis but never across
                                        // it, and a zero component normalizes to a zero tilt.
                                        if (currentTiltDirection == MoveDirection.UP || currentTiltDirection == MoveDirection.DOWN)
                                        {

                                            GameManager.Instance.MakeATilt(this.maxTiltToCellSize * swipePercent * (new Vector2(0, swipeVector.y).normalized));

                                        }
                                        else
                                        {

                                            GameManager.Instance.MakeATilt(this.maxTiltToCellSize * swipePercent * (new Vector2(swipeVector.x, 0).normalized));
                                        }
                                    }
                                    else
                                    {

                                        // Before confirmation the direction is recorded again each
                                        // frame, and the tilt follows the full diagonal of the
                                        // swipe rather than just its dominant axis.
                                        currentTiltDirection = swipeMoveDir;
                                        float swipePercent = Mathf.Clamp01(swipeDist / maxTiltDist);

                                        GameManager.Instance.MakeATilt(this.maxTiltToCellSize * swipePercent * (swipeVector.normalized));
                                    }
                                }
                                else
                                {
                                    // Crossing the threshold confirms the axis. If the dominant
                                    // direction now differs from the recorded one, the swipe is
                                    // dropped until the next touch. A flick that crosses it on its
                                    // first move has no recorded direction yet and takes its own.
                                    tiltDirectionConfirmed = true;
                                    if (currentTiltDirection == MoveDirection.EMPTY) currentTiltDirection = swipeMoveDir;
                                    if (swipeMoveDir != currentTiltDirection)
                                    {

                                        isSwipe = false;
                                        currentTiltDirection = MoveDirection.EMPTY;
                                        GameManager.Instance.TiltCancel();

                                    }
                                    else
                                    {
                                        // Past the threshold the tilt is a unit step on the
                                        // confirmed axis, scaled by distance. 270 of 540 pixels
                                        // gives 0.75 × 0.5 = 0.375, and the tilt reaches the 0.75
                                        // cap at 540 pixels or more.
                                        float swipePercent = Mathf.Clamp01(swipeDist / maxTiltDist);

                                        GameManager.Instance.MakeATilt(this.maxTiltToCellSize * swipePercent * deltaSwipe, false);
                                    }
                                }
                            }
                            else
                            {
                                //too long
                                if(touchDuringTime>=maxSwipeTime){
                                    // Cancels once the swipe has taken too long. The finger must
                                    // lift and touch again to start a new swipe.
                                    isSwipe = false;
                                    currentTiltDirection = MoveDirection.EMPTY;
                                    tiltDirectionConfirmed = false;
                                    GameManager.Instance.TiltCancel();
                                }



                            }
                        }
                        else
                        {
                            // A disarmed swipe keeps its tilt state cleared on every later Moved
                            // frame until the next Began.
                            currentTiltDirection = MoveDirection.EMPTY;
                            tiltDirectionConfirmed = false;
                        }

                        break;
                    }
                case TouchPhase.Canceled:
                    {
                        // System-canceled touches clear only the local state; GameManager is not
                        // called here.
                        isSwipe = false;
                        currentTiltDirection = MoveDirection.EMPTY;
                        tiltDirectionConfirmed = false;
                        break;
                    }
                case TouchPhase.Ended:
                    {


                        float touchDuringTime = Time.time - fingerStartTime;                                            //check for time

                        float swipeDist = (touch.position - fingerStartPos).magnitude;                                  //check for length

                        // A move needs an armed swipe, a release before maxSwipeTime and a
                        // distance strictly above minSwipeDist. The direction comes from the
                        // release point, not from the tilt recorded during Moved, and isSwipe
                        // stays set until the next Began.
                        if (isSwipe && (touchDuringTime < maxSwipeTime) && (swipeDist > minSwipeDist))                 //calculate swipe move direction
                        {
                            currentTiltDirection = MoveDirection.EMPTY;

                            Vector2 swipeVector = (touch.position - fingerStartPos);
                            Vector2 deltaSwipe = Vector2.zero;



                            // Same dominant-axis rule as in Moved: ties and a zero offset go
                            // vertical.
                            if (Mathf.Abs(swipeVector.x) > Mathf.Abs(swipeVector.y))
                            {
                                deltaSwipe = Vector2.right * Mathf.Sign(swipeVector.x);
                            }
                            else
                            {
                                deltaSwipe = Vector2.up * Mathf.Sign(swipeVector.y);
                            }


                            if (deltaSwipe.x != 0)
                            {
                                if (deltaSwipe.x > 0)
                                {
                                    //move to the right
                                    GameManager.Instance.MakeAMove(MoveDirection.RIGHT);

                                }
                                else
                                {
                                    //move to the left
                                    GameManager.Instance.MakeAMove(MoveDirection.LEFT);
                                }
                            }

                            if (deltaSwipe.y != 0)
                            {
                                if (deltaSwipe.y > 0)
                                {
                                    //move to the up
                                    GameManager.Instance.MakeAMove(MoveDirection.UP);

                                }
                                else
                                {
                                    //move to the down
                                    GameManager.Instance.MakeAMove(MoveDirection.DOWN);
                                }
                            }
                        }
                        else
                        {
                            // A release that fails the checks clears everything and takes the tilt
                            // back through TiltCancel.
                            isSwipe = false;
                            currentTiltDirection = MoveDirection.EMPTY;
                            tiltDirectionConfirmed = false;
                            GameManager.Instance.TiltCancel();
                        }

                        break;
                    }





            }
        }
    }

    /// <summary>
    /// Lets other code abort a swipe in progress with the same reset the failure paths in Update
    /// use.
    /// </summary>
    public void CancelSwipe()
    {
        isSwipe = false;
        currentTiltDirection = MoveDirection.EMPTY;
        tiltDirectionConfirmed = false;
        GameManager.Instance.TiltCancel();
    }
}
