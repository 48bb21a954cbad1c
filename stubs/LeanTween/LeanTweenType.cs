// Stand-in for LeanTween's LeanTweenType: the ease curves the project picks.
public enum LeanTweenType
{
    linear,
    easeOutSine,
    easeSpring,
    easeInBounce,
    easeOutBounce
}
