// Stand-in for Unity's AudioSource: keeps the clip and settings; a played clip counts as playing for its length (until stopped when looping). Nothing is heard.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool m_playing;
        float m_startTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }

        public bool isPlaying
        {
            get { return m_playing && (loop || (clip != null && Time.time - m_startTime < clip.length)); }
        }

        public void Play() { m_playing = clip != null; m_startTime = Time.time; }
        public void Stop() { m_playing = false; }
    }
}
