using UnityEngine;

public class LeaderBoardPanelController : MonoBehaviour {
    // Start is called before the first frame update
    void Start() {

    }

    /// <summary>
    /// Callable while the panel is inactive; Start runs on first activation.
    /// </summary>
    public void Show() {
        gameObject.SetActive(true);
    }

    public void CloseButton() {
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update() {

    }
}
