// Stand-in for Unity's Slider: holds its value between 0 and 1 (Unity's default range, which the project keeps).
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [SerializeField] private float m_Value;

        public virtual float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp01(value); }
        }
    }
}
