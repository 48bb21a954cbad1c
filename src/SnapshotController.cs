/*
 * Captures the screen into a texture when TakeSnap is called and shows it on a RawImage, which
 * stays hidden until the first capture.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


public class SnapshotController : MonoBehaviour
{
    public RawImage snap;
    private Texture2D lastSnapTexture;

    private void Start()
    {
        snap.gameObject.SetActive(false);
    }

    public void TakeSnap()
    {
        StartCoroutine(TakeScreenShot());
    }

    IEnumerator TakeScreenShot()
    {
        // ReadPixels must run after the frame has finished rendering, so the capture waits for the
        // end of the frame.
        yield return new WaitForEndOfFrame();
        var width = Screen.width;
        var height = Screen.height;
        var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        // Read screen contents into the texture
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();
        // Destroys the previous capture so that only one snapshot texture is kept alive.
        if (lastSnapTexture != null)
        {
            Destroy(lastSnapTexture);
        }
        lastSnapTexture = tex;
        snap.texture = tex;
        snap.gameObject.SetActive(true);
    }
}
