using Model;
using UnityEngine;

/// <summary>
/// What one run of the game shares: the popups, the server's master data and the UI canvas with
/// its particle layer. Built by GSGameLoading and dropped by FVApplication's restart.
/// </summary>
public class GameReferences
{
    public const string uiCanvasPath = "Prefabs/UI/PfUiCanvas";
    public const string uiParticlesName = "UiParticles";

    public FVPopUpManager m_popUpManager;

    public FVServerData m_serverData;

    /// <summary>
    /// Holds FVUiManager. It lives under the application object, so loading a scene keeps it; the
    /// restart destroys it.
    /// </summary>
    public Canvas m_uiCanvas;

    /// <summary>
    /// Kept as the canvas' last child so UI particles are drawn above the panels.
    /// </summary>
    public GameObject m_uiParticles;

    public void Init(GameObject parent)
    {
        GameObject go = Resources.Load(uiCanvasPath) as GameObject;
        QDebug.Assert(go != null);
        m_uiCanvas = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, parent, false, true, false).GetComponent<Canvas>();
        m_uiParticles = m_uiCanvas.transform.Find(uiParticlesName).gameObject;

        m_popUpManager = new FVPopUpManager();
        m_popUpManager.Init(m_uiCanvas.gameObject);

        m_serverData = new FVServerData();
    }

    public void Update()
    {
        m_popUpManager.Update();
    }
}
