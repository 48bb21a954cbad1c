/*
 * Runs one mini-game as a session. LoadUpdate builds it over several calls: it takes the prefab
 * from the MiniGameInfo given to the constructor, then instantiates it and initialises the
 * controller that matches the game type. The start and game-over popups are created as children of
 * that instance. The game-over popup waits for the score service call to answer before it appears.
 * Escape opens a quit prompt. DeInit destroys the instance, and OnCompleted hands control back
 * through exitCallback.
 */
using System;
using Q;
using UnityEngine;

public class FVMiniGameSession : ISession
{

    #region globals and methods

    #region Game Data
    UiMiniGamePopup.MiniGameInfo currentMiniGameInfo;
    #endregion

    #region object reference
    UnityEngine.Object miniGameObject;
    GameObject miniGameGO;
    #endregion

    public System.Action exitCallback;

    /// <summary>
    /// The assert checks the type, but the `as` cast still leaves currentMiniGameInfo null for any
    /// other object, and LoadUpdate would then fail when it reads the prefab.
    /// </summary>
    public FVMiniGameSession(object data, Action exitCallback)
    {
        QDebug.Assert(data != null && data is UiMiniGamePopup.MiniGameInfo);
        currentMiniGameInfo = data as UiMiniGamePopup.MiniGameInfo;
        this.exitCallback = exitCallback;
    }

    public override void Pause()
    {
    }

    public override void Resume()
    {
    }

    public override void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnDeviceBackButtonClicked();
        }
    }

    /// <summary>
    /// exitCallback is called with no null check, so a session built with a null callback throws
    /// here.
    /// </summary>
    public override void OnCompleted()
    {
        base.OnCompleted();
        exitCallback();
    }

    /// <summary>
    /// Each call does one step and returns true only when loading is finished. The first call
    /// caches the prefab, the second instantiates it and initialises its controller, and the third
    /// returns true. A session needs at least three calls before it counts as loaded.
    /// </summary>
    public override bool LoadUpdate()
    {
        if (miniGameObject == null)
        {
            miniGameObject = currentMiniGameInfo.prefab;
            return false;
        }
        else if (miniGameGO == null)
        {
            miniGameGO = Q.Utils.GameObjectUtils.UIInstantiate(miniGameObject, miniGameObject.name, null);
            InitMiniGameController(miniGameGO, currentMiniGameInfo.miniTypeName);
            return false;
        }
        else
        {
            return true;
        }
    }

    public override void DeInit()
    {
        if (miniGameGO != null)
        {
            UnityEngine.Object.Destroy(miniGameGO);
        }
        // The reference is cleared even when nothing was created, so a later LoadUpdate would
        // instantiate the prefab again.
        miniGameGO = null;
    }

    public void InitMiniGameController(GameObject obj, UiMiniGamePopup.eMiniGameNames miniGame)
    {
        // Only these three game types get a controller Init. Any other value leaves the instance
        // uninitialised. If the expected component is missing from the prefab root, GetComponent
        // returns null and the Init call throws.
        switch (miniGame)
        {
            case UiMiniGamePopup.eMiniGameNames.Farming_Maths:
                Farming.Maths.GameController farmMaths = obj.GetComponent<Farming.Maths.GameController>();
                farmMaths.Init(miniGame);
                break;

            case UiMiniGamePopup.eMiniGameNames.Grab_It:
                GrabIt.GameController grabIt = obj.GetComponent<GrabIt.GameController>();
                grabIt.Init(miniGame);
                break;

            case UiMiniGamePopup.eMiniGameNames.Hatch_Hatch:
                HatchHatch.BE_CanvasController hatchHatch = obj.GetComponent<HatchHatch.BE_CanvasController>();
                hatchHatch.Init(miniGame);
                break;
        }
    }

    public GameObject ShowMiniGameStartPopup(GameObject popupObj, UiMiniGamePopup.eMiniGameNames game, Action playCallBack)
    {
        // The popup is parented under the mini-game instance, so DeInit's Destroy removes it too.
        GameObject go = Q.Utils.GameObjectUtils.UIInstantiate(popupObj, popupObj.name, miniGameGO);
        go.GetComponent<MiniGameStartController>().Init(game, playCallBack);
        return go;
    }

    public void ShowMiniGameOverPopup(GameObject popupObj, int score, int level, bool useLevelForCalculations, Action rePlayCallBack = null)
    {
        FVApplication.instance.EnableMiniLoadingScreen(true);
        // The server gets the level when useLevelForCalculations is set, and the score otherwise.
        // For example, score 120 and level 4 with the flag set sends 4, while the popup still
        // shows 120. The loading screen stays on until the response callback runs.
        FVApplication.instance.m_serviceCallManager.MiniGameSetScore((int)currentMiniGameInfo.miniTypeName, useLevelForCalculations ? level : score, (object res) =>
        {
            int coins = (res as SetMiniGameDataServiceCall.Response).coinsRewarded;
            int xp = (res as SetMiniGameDataServiceCall.Response).xpRewarded;
            GameObject go = Q.Utils.GameObjectUtils.UIInstantiate(popupObj, popupObj.name, miniGameGO);
            go.GetComponent<MiniGameOverController>().Init(score, coins, xp, rePlayCallBack);
            FVApplication.instance.EnableMiniLoadingScreen(false);
            FVApplication.instance.m_session.m_myPlayerDataAdapter.RefreshUserData();
        });
    }

    public void OnDeviceBackButtonClicked()
    {
        GameObject go = FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithYesNoButton("", "You sure want to quit the game?", OnYesClicked);
        // miniGameGO must already exist, so Escape pressed before LoadUpdate finishes would fail
        // here.
        go.transform.SetParent(miniGameGO.transform, false);
    }

    void OnYesClicked(object obj)
    {
        // Confirming quits the whole application rather than calling exitCallback.
        Application.Quit();
    }
    #endregion
}
