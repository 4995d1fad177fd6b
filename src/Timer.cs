/*
 * Counts down in unscaled time, shows the remaining time on a Text and fires a Tick animator
 * trigger about once per second. SetTimer loads a duration and stops counting, so StartCountdown
 * must follow it. PauseCountdown and StopCountdown both only halt counting and clear the expired
 * state.
 */
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour
{
    public Text timerText;
    public Animator timerAnim;

    [Range(0.01f, 1f)]
    public float tickPerfectTuneDeltaTime;

    [Range(0, 600)]
    public int defaultDuration;

    [Range(0, 30)]
    public float dangerZone;

    float remainingTime;
    float displayTime;
    float nextTickTime;

    bool isCounting = false;
    bool isExpired = false;

    public void SetTimer()
    {
        SetTimer(defaultDuration);
    }

    public void SetTimer(int timerLength)
    {
        StopCountdown();

        remainingTime = timerLength;
        displayTime = remainingTime;
        // Example: 60 s with a tuning of 0.1 puts the first tick at 59.1, and each tick then moves
        // it to Mathf.Round(58.1) + 0.1 = 58.1. Rounding first keeps the offset from adding up.
        nextTickTime = Mathf.Round(remainingTime - 1) + tickPerfectTuneDeltaTime;
    }

    public void AddTime(int addSec)
    {
        remainingTime += addSec;
        // The tick target moves by the same seconds as the remaining time.
        nextTickTime = Mathf.Round(nextTickTime + addSec) + tickPerfectTuneDeltaTime;
    }

    public void RemoveTime(int removeSec)
    {
        remainingTime -= removeSec;

        if (remainingTime < 0)
        {
            remainingTime = 0;
        }

        nextTickTime = Mathf.Round(nextTickTime - removeSec) + tickPerfectTuneDeltaTime;
    }

    public void StartCountdown()
    {
        isCounting = true;
        isExpired = false;
    }

    public void PauseCountdown()
    {
        isCounting = false;
        isExpired = false;
    }

    public void StopCountdown()
    {
        isCounting = false;
        isExpired = false;
    }

    public bool GetExpiredStatus()
    {
        return isExpired;
    }

    void Update()
    {
        if (isCounting)
        {
            // Unscaled time keeps the countdown running while Time.timeScale is 0.
            remainingTime -= Time.unscaledDeltaTime;

            if (remainingTime <= 0)            
                remainingTime = 0;

            if (remainingTime > dangerZone)
            {
                displayTime = Mathf.Floor(remainingTime);                
                timerText.text = displayTime.ToString("0");
            }
            else
            {
                displayTime = remainingTime;                
                timerText.text = displayTime.ToString("0.0");
            }

            // Fires at most one tick per frame, so a long frame that skips several seconds catches
            // up over the following frames.
            if (remainingTime <= nextTickTime)
            {
                timerAnim.SetTrigger("Tick");
                nextTickTime = Mathf.Round(nextTickTime - 1) + tickPerfectTuneDeltaTime;
            }

            // Counting is not stopped here; isExpired stays true until a start, pause or stop.
            if(remainingTime <= 0)
                isExpired = true;
        }
    }
}
