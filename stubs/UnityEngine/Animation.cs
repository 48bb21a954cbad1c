// Stand-in for Unity's legacy Animation, AnimationState and WrapMode: the clips are art, which is missing, so no state can be found and nothing plays (Unity's answer for a missing clip).
namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationState
    {
        public float speed { get; set; } = 1f;
    }

    public class Animation : Behaviour
    {
        public WrapMode wrapMode { get; set; }

        /// The state of a clip of that name: none, as there are no clips.
        public AnimationState this[string name] { get { return null; } }

        public bool Play() { return false; }

        public bool Play(string animation)
        {
            Debug.Log("The animation state " + animation + " could not be played because it couldn't be found!");
            return false;
        }

        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void Stop() { }
        public bool IsPlaying(string name) { return false; }
    }
}
