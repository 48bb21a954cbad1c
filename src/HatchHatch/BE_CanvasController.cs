using UnityEngine;

namespace HatchHatch
{
    /// <summary>
    /// Canvas controller of the Hatch Hatch mini game. Init shows the game's start popup under the
    /// mini game, as the other mini games' controllers do; play only closes the popup.
    /// </summary>
    public class BE_CanvasController : MonoBehaviour
    {
        public GameObject startPopup;

        private FVMiniGameSession session;

        public void Init(UiMiniGamePopup.eMiniGameNames miniGame)
        {
            session = FVApplication.instance.m_additiveSession as FVMiniGameSession;
            session.ShowMiniGameStartPopup(startPopup, miniGame, null);
        }
    }
}
