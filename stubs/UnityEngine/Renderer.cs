// Stand-in for Unity's Renderer and LineRenderer: hold materials, colours, widths and line points; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_shared;
        Material m_instance;

        public Material sharedMaterial { get { return m_shared; } }

        /// The first use makes the renderer its own copy of the shared material, as the engine does.
        public Material material
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = m_shared != null ? new Material(m_shared) { name = m_shared.name + " (Instance)" } : new Material((Shader)null);
                    m_shared = m_instance;
                }
                return m_instance;
            }
            set { m_shared = value; m_instance = value; }
        }
    }

    public class LineRenderer : Renderer
    {
        readonly Vector3[] m_positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };
        Color m_startColor = Color.white, m_endColor = Color.white;
        float m_startWidth = 1f, m_endWidth = 1f;

        public void SetPosition(int index, Vector3 position) { m_positions[index] = position; }
        public void SetWidth(float start, float end) { m_startWidth = start; m_endWidth = end; }
        public void SetColors(Color start, Color end) { m_startColor = start; m_endColor = end; }
    }
}
