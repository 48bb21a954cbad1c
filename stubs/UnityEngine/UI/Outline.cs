// Stand-in for Unity's UI Outline effect: a Shadow drawn on all four sides; holds the same colour and offset.
namespace UnityEngine.UI
{
    public class Outline : Shadow
    {
    }
}
