/*
 * UI base component whose Show toggles its GameObject's active state; subclasses may override it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBase : MonoBehaviour
{
    public virtual void Show(bool show)
    {
        gameObject.SetActive(show);
    }
}
