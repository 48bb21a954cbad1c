using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Round timer of a mini game. It counts down from the time it is started with, shows the time
/// left as minutes and seconds, and raises GameEnd once when it reaches zero.
/// </summary>
public class Clock : MonoBehaviour
{
    /// <summary>
    /// Static, so a game adds its handler without holding the clock.
    /// </summary>
    public static event Action GameEnd;

    public Text timeText;

    private float m_timeRemaining;
    private bool m_isRunning = false;

    public void StartTimer(int seconds)
    {
        m_timeRemaining = seconds;
        m_isRunning = true;
        ShowTime();
    }

    /// <summary>
    /// Stops the countdown without raising GameEnd.
    /// </summary>
    public void StopTimer()
    {
        m_isRunning = false;
    }

    void Update()
    {
        if (!m_isRunning)
        {
            return;
        }

        m_timeRemaining -= Time.deltaTime;
        if (m_timeRemaining <= 0f)
        {
            m_timeRemaining = 0f;
            m_isRunning = false;
            ShowTime();
            if (GameEnd != null)
            {
                GameEnd();
            }
            return;
        }
        ShowTime();
    }

    /// <summary>
    /// Whole seconds are rounded up, so 59.2 s left shows "01:00" until a full second has passed.
    /// </summary>
    private void ShowTime()
    {
        int seconds = Mathf.CeilToInt(m_timeRemaining);
        timeText.text = (seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00");
    }
}
