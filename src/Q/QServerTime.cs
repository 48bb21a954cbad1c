using System;
using UnityEngine;

/// <summary>
/// The server's clock. SetServerTime takes the server's time; from then on the clock advances with
/// the frame time in Update, and over a pause with the device clock, because no frames run while
/// the application is paused. Until a clock has been set, GetUTC answers the device's UTC time.
/// </summary>
public class QServerTime
{
    #region Data Members

    /// <summary>
    /// The clock that was set last; GetUTC reads it.
    /// </summary>
    private static QServerTime m_current = null;

    private DateTime m_utc;

    private bool m_isPaused = false;
    private DateTime m_pausedAtDeviceUTC;

    #endregion

    #region Getters

    public static DateTime GetUTC
    {
        get
        {
            if (m_current == null)
            {
                return DateTime.UtcNow;
            }

            return m_current.m_utc;
        }
    }

    #endregion

    #region Methods

    public void SetServerTime(DateTime serverUTC)
    {
        m_utc = serverUTC;
        m_current = this;
    }

    public void Update()
    {
        m_utc = m_utc.AddSeconds(Time.deltaTime);
    }

    public void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            m_isPaused = true;
            m_pausedAtDeviceUTC = DateTime.UtcNow;
        }
        else if (m_isPaused)
        {
            m_isPaused = false;
            m_utc = m_utc + (DateTime.UtcNow - m_pausedAtDeviceUTC);
        }
    }

    #endregion
}
