/*
 * Downloads an image from a URL and hands it to the callback as a Texture2D. Get starts a
 * coroutine on the MonoBehaviour given at construction. The coroutine waits for the WWW download,
 * then passes null if an error was reported and the downloaded texture otherwise.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using UniWWWKit;
using System.Collections;

using Model;

public class GetAvatarFromURLServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono = null;
    public GetAvatarFromURLServiceCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public override void Reset()
    {
        m_responseHandler.Reset();
    }


    public void Get(string url, Action<Texture2D> onResponseRecievedCallback)
    {
        m_mono.StartCoroutine(StartLoadingProfilrImageIfPassedImage(url, onResponseRecievedCallback));
    }
   

    IEnumerator StartLoadingProfilrImageIfPassedImage(string url, Action<Texture2D> callback)
    {
        var www = new WWW(url);
        yield return www;
        if (www.error != null)
        {
            callback(null);
            yield break;
        }
        var texture = www.texture;
        callback(texture);
    }
}
