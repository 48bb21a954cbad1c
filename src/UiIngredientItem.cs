/*
 * Shows one recipe ingredient as an icon, a name and a "have/needed" count label. Init fills the
 * row from the product data and stores the click callback, and UpdateCountOnDrop lowers the held
 * count by one and redraws the label.
 */
using System;
using Model;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UiIngredientItem : MonoBehaviour
{
    #region public_variables
    public GameObject child;
    public Image icon;
    public Text name;
    public Text count;
    public Action<int> OnClick;
    #endregion

    #region private_variables
    private FVProductData ingredientData;
    private GameObject dragItem;
    private FVPlayerDataAdapter m_playerDataAdapter;
    private Vector3 m_positionOriginal;
    private Vector3 m_finalPosition;
    private eProductType m_draggedUnitType;
    private int ingredientCount;
    private int neededCount;
    #endregion

    public FVProductData Ingredient_Data
    {
        get { return ingredientData; }
    }

    /// <summary>
    /// Shows _ingredientCount against _count; for example 2 and 5 display "2/5".
    /// </summary>
    public void Init(FVProductData _ingredientData, int _ingredientCount, int _count, Action<int> _OnClick)
    {
        m_playerDataAdapter = FVApplication.instance.m_session.m_myPlayerDataAdapter;

        ingredientData = _ingredientData;
        ingredientCount = _ingredientCount;
        neededCount = _count;

        name.text = ingredientData.Name;
        icon.sprite = ingredientData.Icon;
        OnClick = _OnClick;
        count.text = _ingredientCount + "/" + neededCount;
    }

    public void SetEnable(bool enable)
    {
        gameObject.SetActive(enable);
    }

    /// <summary>
    /// Lowers the held count by one per drop and redraws the label, so "2/5" becomes "1/5"; the
    /// needed count stays the same.
    /// </summary>
    public void UpdateCountOnDrop()
    {
        ingredientCount--;
        count.text = ingredientCount + "/" + neededCount;
    }
}
