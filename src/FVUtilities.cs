using UnityEngine;

/// <summary>
/// Small helpers shared by the game: grid occupants, touch and UI positions, time texts.
/// </summary>
public static class FVUtilities
{
    #region Grid

    /// <summary>
    /// The unit standing on the grid cell, or null.
    /// </summary>
    public static FVUnitOnMap UnitOnMap(Model.FVGridUnit gridUnit)
    {
        return gridUnit.UnitOnMap_ObjectFormat as FVUnitOnMap;
    }

    /// <summary>
    /// The unit whose shadow covers the grid cell, or null.
    /// </summary>
    public static FVUnitOnMap ShadowOfUnitOnMap(Model.FVGridUnit gridUnit)
    {
        return gridUnit.ShadowOfUnitOnMap_ObjectFormat as FVUnitOnMap;
    }

    #endregion

    #region Touch and UI

    /// <summary>
    /// Screen position of the first touch, or of the mouse when there is no touch.
    /// </summary>
    public static Vector3 GetTouchPosition()
    {
        if (Input.touchCount > 0)
        {
            Vector2 position = Input.GetTouch(0).position;
            return new Vector3(position.x, position.y, 0);
        }
        return new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
    }

    /// <summary>
    /// The position for a UI element shown at a screen point: the UI lies on the screen plane, so
    /// the depth is dropped.
    /// </summary>
    public static Vector3 GetUiPositionForScreenPos(Vector3 screenPosition)
    {
        return new Vector3(screenPosition.x, screenPosition.y, 0);
    }

    static int m_doubleTapID = int.MinValue;
    static float m_doubleTapTime = 0;

    /// <summary>
    /// A costly action asks twice: the first tap of an id answers false, a second tap of the same
    /// id within the given seconds answers true and starts over.
    /// </summary>
    public static bool IsDoubleTapConfirmationed(int id, float seconds)
    {
        if (m_doubleTapID == id && Time.time - m_doubleTapTime <= seconds)
        {
            m_doubleTapID = int.MinValue;
            return true;
        }

        m_doubleTapID = id;
        m_doubleTapTime = Time.time;
        return false;
    }

    /// <summary>
    /// Destroys every child of the parent.
    /// </summary>
    public static void DeleteAllChildren(Transform parent)
    {
        for (int i = parent.childCount - 1; i >= 0; --i)
        {
            Object.Destroy(parent.GetChild(i).gameObject);
        }
    }

    #endregion

    #region Time texts

    /// <summary>
    /// Every unit from the largest non-zero one down, e.g. "1d 2h 0m 5s", "3m 20s", "45s".
    /// </summary>
    public static string GetFullTimeString(int seconds)
    {
        return GetTimeString(seconds, 4);
    }

    /// <summary>
    /// A production timer shows its two largest units, e.g. "1d 2h", "2h 5m", "3m 20s", "45s".
    /// </summary>
    public static string GetFullTimeStringForProduction(int seconds)
    {
        return GetTimeString(seconds, 2);
    }

    /// <summary>
    /// At most unitsShown units, from the largest non-zero one down (seconds when all are zero).
    /// </summary>
    private static string GetTimeString(int seconds, int unitsShown)
    {
        seconds = Mathf.Max(0, seconds);
        int[] values = { seconds / 86400, (seconds / 3600) % 24, (seconds / 60) % 60, seconds % 60 };
        string[] units = { "d", "h", "m", "s" };

        int first = 0;
        while (first < values.Length - 1 && values[first] == 0)
        {
            first++;
        }

        string text = values[first] + units[first];
        for (int i = first + 1; i < values.Length && i < first + unitsShown; i++)
        {
            text += " " + values[i] + units[i];
        }
        return text;
    }

    /// <summary>
    /// A clock: "HH:MM:SS", the hours counting past 24.
    /// </summary>
    public static string GetFullDigitalTimeString(int seconds)
    {
        seconds = Mathf.Max(0, seconds);
        int hours = seconds / 3600;
        int minutes = (seconds / 60) % 60;
        int secs = seconds % 60;
        return hours.ToString("00") + ":" + minutes.ToString("00") + ":" + secs.ToString("00");
    }

    #endregion
}
