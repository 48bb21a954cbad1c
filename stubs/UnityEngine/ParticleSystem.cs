// Stand-in for Unity's ParticleSystem: Play/Stop and its duration; no particles are simulated.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool m_playing;

        public float duration { get; set; } = 5f;
        public void Play() { m_playing = true; }
        public void Stop() { m_playing = false; }
    }
}
