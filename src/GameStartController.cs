/*
 * Holds a play button reference; Start and Update are empty.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameStartController : MonoBehaviour
{
    public Button PlayButton;

    private void Start()
    {

    }

    private void Update()
    {

    }

}
