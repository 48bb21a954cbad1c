/*
 * Holds one store classification's item container and scroll view; the shop controller creates one
 * per classification.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiMenuItemPanel : MonoBehaviour {

    public Model.ePlacableUnitClassificationInStore classificationType;
    public Transform itemParent;
    public ScrollRect scroll;

    public void Init(Model.ePlacableUnitClassificationInStore panelType)
    {
        classificationType = panelType;
    }
}
