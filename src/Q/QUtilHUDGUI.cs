
/// <summary>
/// Debug text lines shown over the game for developers (e.g. the grid cell under the touch). It
/// keeps the latest text of each line; it exists from the start, so callers never check for it.
/// </summary>
public class QUtilHUDGUI
{
    public enum eLineID
    {
        LINE_1,
    }

    public static QUtilHUDGUI m_instance = new QUtilHUDGUI();

    private string[] m_lines = new string[System.Enum.GetValues(typeof(eLineID)).Length];

    /// <summary>
    /// Replaces the text of the line.
    /// </summary>
    public void Set(eLineID line, string text)
    {
        m_lines[(int)line] = text;
    }
}
