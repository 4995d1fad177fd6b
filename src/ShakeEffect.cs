/*
 * Oscillates a UI element around its rest pose on X, Y and Z rotation while shaking is on.
 * StartShaking captures the current anchored position and rotation as the rest pose and rolls the
 * periods and phase offsets for each axis. Update then offsets the element from that pose each
 * frame by sampling each enabled curve over its period, and StopShaking puts the element back.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShakeEffect : MonoBehaviour
{
    private Vector2 startPosition;
    private Quaternion startRotation;
    private bool isShaking;
    private float elapsedTime;

    public RectTransform objRectTransform;

    [Space(10)]
    [Header("X")]
    public bool shakeX;
    [Range(0.01f, 3)]public float periodBaseX;
    [Range(0f, 1)]public float periodVarianceX;
    private float periodX;
    public float maxDistanceX;
    public bool curveBasedX;
    public AnimationCurve curveX;
    public bool randomizeX;
    private float randomTimeX;

    [Space(10)]
    [Header("Y")]
    public bool shakeY;
    [Range(0.01f, 3)]public float periodBaseY;
    [Range(0f, 1)]public float periodVarianceY;
    private float periodY;
    public float maxDistanceY;
    public bool curveBasedY;
    public AnimationCurve curveY;
    public bool randomizeY;
    private float randomTimeY;

    [Space(10)]
    [Header("ROTATION")]
    public bool shakeRot;
    [Range(0.01f, 3)]public float periodBaseRot;
    [Range(0f, 1)]public float periodVarianceRot;
    private float periodRot;
    public float maxAngleRot;
    public bool curveBasedRot;
    public AnimationCurve curveRot;
    public bool randomizeRot;
    private float randomTimeRot;





    // Start is called before the first frame update
    void Start()
    {
        isShaking = false;
        elapsedTime = 0f;

        UpdateObjectParams();
    }

    // Update is called once per frame
    void Update()
    {

        // An axis moves only when both its shake flag and its curve flag are set. Each curve is
        // read over 0 to 1 of its period: with periodX 0.5, no phase offset and 0.6 seconds
        // elapsed, the curve is sampled at 0.2 and scaled by maxDistanceX.
        if (isShaking)
        {
            elapsedTime += Time.deltaTime;

            float xDist = 0f;
            if (shakeX && curveBasedX)
                xDist = maxDistanceX * curveX.Evaluate(Mathf.Repeat((elapsedTime + randomTimeX) / periodX, 1));

            float yDist = 0f;
            if (shakeY && curveBasedY)
                yDist = maxDistanceY * curveY.Evaluate(Mathf.Repeat((elapsedTime + randomTimeY) / periodY, 1));

            float angleDist = 0f;
            if (shakeRot && curveBasedRot)
                angleDist = maxAngleRot * curveRot.Evaluate(Mathf.Repeat((elapsedTime + randomTimeRot) / periodRot, 1)) ;
            objRectTransform.anchoredPosition = startPosition + (new Vector2(xDist, yDist));
            // Rotation keeps only the rest pose's Z angle plus the offset, so any X or Y rotation
            // on the element is replaced.
            objRectTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, (startRotation.eulerAngles.z  + angleDist)));
        }

    }

    private void UpdateObjectParams()
    {
        startPosition = objRectTransform.anchoredPosition;
        startRotation = objRectTransform.localRotation;

        //X
        randomTimeX = 0f;
        periodX = periodBaseX;
        
        // Randomizing shifts the phase by up to one base period and scales the period by up to
        // plus or minus the variance. A base of 1 with a variance of 0.2 gives a period from 0.8
        // to 1.2.
        if (randomizeX)
        {
            randomTimeX = Random.Range(0, periodBaseX);
            periodX = (1+Random.Range(-periodVarianceX, periodVarianceX)) * periodBaseX;
        }
        

        //Y
        randomTimeY = 0f;
        periodY = periodBaseY;
        
        if (randomizeY)
        {
            randomTimeY = Random.Range(0, periodBaseY);
            periodY = (1 + Random.Range(-periodVarianceY, periodVarianceY)) * periodBaseY;
        }

        //ROT
        randomTimeRot = 0f;
        periodRot = periodBaseRot;

        if (randomizeRot)
        {
            randomTimeRot = Random.Range(0, periodBaseRot);
            periodRot = (1 + Random.Range(-periodVarianceRot, periodVarianceRot)) * periodBaseRot;
        }
    }

    /// <summary>
    /// The current pose becomes the rest pose, so calling this mid-shake keeps the displaced pose
    /// as the rest pose.
    /// </summary>
    public void StartShaking()
    {
        UpdateObjectParams();
        elapsedTime = 0f;
        isShaking = true;
    }

    public void StopShaking()
    {
        // Restores the pose only while shaking, so repeated calls do nothing.
        if (isShaking)
        {
            isShaking = false;
            ResetPosition();
        }

    }

    public void ResetPosition()
    {
        objRectTransform.anchoredPosition = startPosition;
        objRectTransform.localRotation = startRotation;
    }
}
