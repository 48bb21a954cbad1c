using UnityEngine;

public class AcheivementPanelController : MonoBehaviour {
    // Start is called before the first frame update
    void Start() {

    }

    public void Show() {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Deactivating the panel's GameObject also stops its Update and coroutines.
    /// </summary>
    public void CloseButton() {
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update() {

    }
}
