using Q.Game;

/// <summary>
/// The state while the farm runs: updates the session each frame. A mini game runs as an additive
/// session on top of the paused farm session; while it is there only it is updated, first through
/// its LoadUpdate until that returns true.
/// </summary>
public class GSGamePlay : QGPState
{
    public const int STATE_ID = 2;

    private bool m_additiveSessionLoaded;

    public GSGamePlay() : base(STATE_ID)
    {
    }

    public override void Start()
    {
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.MUSIC_MAIN_BACKGROUND, null, FVApplication.eSessionTypes.Main);
    }

    /// <summary>
    /// The farm session is left to FVApplication's restart, which de-initialises it.
    /// </summary>
    public override void End()
    {
        FVApplication.instance.DestroyAdditiveSession();
    }

    public override void Update()
    {
        ISession additiveSession = FVApplication.instance.m_additiveSession;
        if (additiveSession != null)
        {
            if (!m_additiveSessionLoaded)
            {
                m_additiveSessionLoaded = additiveSession.LoadUpdate();
            }
            else
            {
                additiveSession.Update();
            }
            return;
        }

        if (FVApplication.instance.m_session != null)
        {
            FVApplication.instance.m_session.Update();
        }
    }

    /// <summary>
    /// FVGPSession's switch-session callback: a mini game is started with its MiniGameInfo as data.
    /// </summary>
    public void OnSwitchSession(FVApplication.eSessionTypes sessionType, object data)
    {
        switch (sessionType)
        {
            case FVApplication.eSessionTypes.MiniGames:
                FVApplication.instance.m_session.Pause();
                m_additiveSessionLoaded = false;
                FVApplication.instance.SetAdditiveSession(new FVMiniGameSession(data, OnMiniGameSessionCompleted));
                FVApplication.instance.SetActiveSessionType(FVApplication.eSessionTypes.MiniGames);
                break;

            default:
                QDebug.Assert(false, "un handled session type:" + sessionType.ToString());
                break;
        }
    }

    /// <summary>
    /// The mini game's exit: its session is destroyed and the farm session resumes with its music.
    /// </summary>
    private void OnMiniGameSessionCompleted()
    {
        FVApplication.instance.DestroyAdditiveSession();
        FVApplication.instance.SetActiveSessionType(FVApplication.eSessionTypes.Main);
        FVApplication.instance.m_session.Resume();
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.MUSIC_MAIN_BACKGROUND, null, FVApplication.eSessionTypes.Main);
    }
}
