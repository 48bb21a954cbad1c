using UnityEngine;

public class splashvideocontroller : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void close() {
        // Deactivates this object and its children; repeat calls change nothing.
        gameObject.SetActive(false);
    }
}
