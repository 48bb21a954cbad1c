// Stand-in for EasyTTS's EasyTTSUtil: prints what it would say instead of speaking.
public static class EasyTTSUtil
{
    static string s_locale;

    public static void Initialize(string locale)
    {
        s_locale = locale;
    }

    public static void SpeechAdd(string text, float volume, float rate, float pitch)
    {
        System.Console.WriteLine("[TTS " + s_locale + "] " + text);
    }

    public static void StopSpeech()
    {
        System.Console.WriteLine("[TTS " + s_locale + "] (stopped)");
    }
}
