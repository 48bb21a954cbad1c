using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads the touch (or the mouse) once per frame in Update and hands it to the registered
/// receivers: OnMousePressed on the frame it goes down, OnMouseMoved on every frame it stays down
/// and OnMouseReleased on the frame it comes up. Receivers are called UI category first, then by
/// priority (lower values first), then in the order they registered. Each receiver finds the touch
/// invalid once one before it has used it (TouchBlockResolver).
/// </summary>
public class TouchEventSender
{
    #region Enums

    /// <summary>
    /// Touch priorities of popups; lower values receive the touch first.
    /// </summary>
    public enum ePriority
    {
        PopUp = 1,
        NormalPopUp = 2,
    }

    #endregion

    #region Data Members

    public const int DEFAULT_PRIORITY = 0;

    private class Receiver
    {
        public ITouchReciever reciever;
        public int priority;
        public TouchReceiverCategory category;
        public int registrationOrder;
    }

    private List<Receiver> m_receivers = new List<Receiver>();
    private int m_registrationCounter = 0;

    private TouchProps m_touchProps = new TouchProps();
    private TouchBlockResolver m_blockResolver = new TouchBlockResolver();

    private bool m_isPaused = false;
    private bool m_wasTouching = false;
    private Vector3 m_lastTouchPosition = Vector3.zero;

    #endregion

    #region Registration

    /// <summary>
    /// Registering a receiver again replaces its priority and category.
    /// </summary>
    public void Register(ITouchReciever reciever, int priority = DEFAULT_PRIORITY, TouchReceiverCategory touchCategory = TouchReceiverCategory.WORLD)
    {
        UnRegister(reciever);

        Receiver receiver = new Receiver();
        receiver.reciever = reciever;
        receiver.priority = priority;
        receiver.category = touchCategory;
        receiver.registrationOrder = m_registrationCounter++;

        m_receivers.Add(receiver);
        m_receivers.Sort(CompareReceivers);
    }

    public void Register(ITouchReciever reciever, ePriority priority)
    {
        Register(reciever, (int)priority);
    }

    public void Register(ITouchReciever reciever, TouchBlockResolver.TOUCH_PRIORITY priority)
    {
        Register(reciever, (int)priority);
    }

    public void UnRegister(ITouchReciever reciever)
    {
        m_receivers.RemoveAll(receiver => receiver.reciever == reciever);
    }

    public void UnRegisterAll()
    {
        m_receivers.Clear();
        m_wasTouching = false;
    }

    private static int CompareReceivers(Receiver a, Receiver b)
    {
        if (a.category != b.category)
        {
            return a.category.CompareTo(b.category);
        }
        if (a.priority != b.priority)
        {
            return a.priority.CompareTo(b.priority);
        }
        return a.registrationOrder.CompareTo(b.registrationOrder);
    }

    #endregion

    #region Methods

    /// <summary>
    /// While paused no touch is sent; a touch that is down when the pause ends starts with a press.
    /// </summary>
    public void PauseTouchEvents(bool pause)
    {
        m_isPaused = pause;
        m_wasTouching = false;
    }

    public void Update()
    {
        if (m_isPaused)
        {
            return;
        }

        // The first finger drives the mouse, as on a phone, so the mouse button tells whether the
        // touch is down.
        bool isTouching = Input.GetMouseButton(0);

        if (!isTouching && !m_wasTouching)
        {
            return;
        }

        // The release is sent where the touch was last seen.
        if (isTouching)
        {
            m_lastTouchPosition = Input.mousePosition;
        }

        m_touchProps.Reset(isTouching ? Mathf.Max(1, GetFingersDown()) : 0);

        // A receiver may register or unregister others while it handles the touch, so the list is
        // walked on a copy and receivers removed meanwhile are skipped.
        Receiver[] receivers = m_receivers.ToArray();
        for (int i = 0; i < receivers.Length; ++i)
        {
            Receiver receiver = receivers[i];
            if (!m_receivers.Contains(receiver))
            {
                continue;
            }

            m_touchProps.SetAsInValid(m_blockResolver.IsBlocked(m_touchProps, receiver.category));

            if (!m_wasTouching)
            {
                receiver.reciever.OnMousePressed(m_lastTouchPosition, m_touchProps);
            }
            else if (isTouching)
            {
                receiver.reciever.OnMouseMoved(m_lastTouchPosition, m_touchProps);
            }
            else
            {
                receiver.reciever.OnMouseReleased(m_lastTouchPosition, m_touchProps);
            }
        }

        m_wasTouching = isTouching;
    }

    /// <summary>
    /// Touches that are on the screen; a lifted finger still shows on the frame it ends.
    /// </summary>
    private static int GetFingersDown()
    {
        int fingersDown = 0;
        for (int i = 0; i < Input.touchCount; ++i)
        {
            TouchPhase phase = Input.GetTouch(i).phase;
            if (phase != TouchPhase.Ended && phase != TouchPhase.Canceled)
            {
                fingersDown++;
            }
        }
        return fingersDown;
    }

    #endregion
}
