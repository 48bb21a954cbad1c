
/// <summary>
/// Sub types of QEventType.UIAnimation: which HUD value starts animating to its new amount.
/// </summary>
public enum UIAnimationSubtype
{
    HARD_CURRENCY_UPDATE,
    SOFT_CURRENCY_UPDATE,
    XP_UPDATE,
    LEVEL_UPDATE,
}
