
/// <summary>
/// Sub types of QEventType.UIUpdate: the HUD group (XP or coins) that is pulled into view.
/// </summary>
public enum UIUpdateSubtype
{
    HUD_XP_DOWN,
    HUD_XP_UP,
    HUD_SC_DOWN,
    HUD_SC_UP,
}
