/*
 * Spins a loading indicator while active. After 20 seconds of being enabled it logs an error and
 * turns itself off, and the countdown restarts on each enable.
 */
using UnityEngine;

public class UiMiniLoading : MonoBehaviour {

	public GameObject indicator;

    public float smoothness;

    private float currentMiniLoadingTime;
    private float maxMiniLoadingtime = 20;

    public void OnEnable()
    {
        currentMiniLoadingTime = maxMiniLoadingtime;
    }

    // Update is called once per frame
    void Update ()
    {
        currentMiniLoadingTime -= Time.deltaTime;
        if(currentMiniLoadingTime < 0)
        {
            QDebug.LogError("ERROR. something where wrong. the mini loading UI has been enabled for quite long");
            gameObject.SetActive(false);
        }
        // Transform.Rotate takes degrees, so smoothness is the spin rate in degrees per second
        // around the z axis.
        indicator.transform.Rotate(Vector3.forward * Time.deltaTime * smoothness);
    }
}
