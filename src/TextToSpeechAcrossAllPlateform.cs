/*
 * Wraps EasyTTSUtil to speak text aloud unless a saved setting turns sound off. Start must run
 * first so the engine is initialized for US English, and each StartSpeech call stops any current
 * speech before queuing the new text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class TextToSpeechAcrossAllPlateform : MonoBehaviour
{
    private Action SpeechFinished;


    void Start()
    {
        SpeechFinished = new Action(OnSpeechFinished);
        EasyTTSUtil.Initialize("en-US");
    }


    public void StartSpeech(string sourceText)
    {
        // A missing Is_Sound_Off key reads as 0, so speech plays by default, and any nonzero value
        // mutes it.
        if (PlayerPrefs.GetInt("Is_Sound_Off") == 0)
        {
            EasyTTSUtil.StopSpeech();
            TTS_Android(sourceText);
        }
    }


    private void TTS_Android(string sourceText)
    {
        Debug.Log("In TTS Android");
        EasyTTSUtil.SpeechAdd(sourceText, 1f, 0.45f, 1f);
    }


    private void TTS_iOs(string sourceText)
    {
        Debug.Log("In TTS iOS");
        EasyTTSUtil.SpeechAdd(sourceText, 1f, 0.45f, 1f);
    }


    private void TTS_WebGl(string sourceText)
    {
        Debug.Log("In TTS WebGL");
        Application.ExternalCall("Speak", sourceText);
    }


    private IEnumerator CallFinishedSpeech()
    {
        yield return new WaitForSeconds(0f);
        if (SpeechFinished != null)
        {
            SpeechFinished();
        }
    }


    private void OnSpeechFinished()
    {
        Debug.Log("Speech is finished");
    }
}
