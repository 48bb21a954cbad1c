// Stand-in support (no vendor API): a hidden engine object on which the vendor stand-ins run their per-frame work (tweens, ads).
using System.Collections;
using UnityEngine;

public class VendorRunner : MonoBehaviour
{
    static VendorRunner s_instance;

    // Starts routine on the hidden runner, making the runner again if the engine has destroyed it.
    public static Coroutine Run(IEnumerator routine)
    {
        if (s_instance == null)
        {
            GameObject go = new GameObject("VendorRunner");
            Object.DontDestroyOnLoad(go);
            s_instance = go.AddComponent<VendorRunner>();
        }
        return s_instance.StartCoroutine(routine);
    }

    // Calls done after the given number of frames (an ad "plays" over these frames before it reports).
    public static void AfterFrames(int frames, System.Action done)
    {
        Run(WaitFrames(frames, done));
    }

    static IEnumerator WaitFrames(int frames, System.Action done)
    {
        for (int i = 0; i < frames; i++)
            yield return null;
        done();
    }
}
