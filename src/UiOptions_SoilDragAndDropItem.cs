/*
 * Implements one product entry that can be dragged onto soil. Pressing an unlocked entry that is
 * in stock starts a hold timer; when it runs out, Update spawns an icon that follows the pointer
 * until release. On release the icon shrinks away and the selection is cleared with -1. Pressing a
 * locked or out-of-stock entry just reports its index through selectDeselectCrop.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UiOptions_SoilDragAndDropItem : MonoBehaviour {

	int itemIndex;
	public Text name;
	public Text countTxt;
	public Image icon;
	public Image Bg;
	public Image pickUpTimer;
	public Button button;
	public GameObject dragIcon;
	public GameObject lockIcon;
	public GameObject countImg;

    Model.FVProductData productData;
    public Action<int> OnOptionItemClick;
    public Action<int> selectDeselectCrop;
    GameObject dragItem;
    GameObject dragItemPrev;
    Vector3 dragItemStartPos;
	Vector3 centerPosition;
    FVPlayerDataAdapter m_playerDataAdapter;
    Model.eProductType m_draggedUnitType;
	FVUiManager uiManager;
	GameObject m_insufficentProductPopup;

	/// <summary>
	/// Seconds a press must be held before the drag icon appears.
	/// </summary>
	[SerializeField] private float dragDelay = 0.25f;
	private Vector2 m_onMouseClickStartPosition = Vector2.zero;
	private bool m_onTryingToDragTheCrop = false;
	private float m_mouseClickTimer = 0.0f;

	public void Init(int _itemIndex,int _totalItemCount, Model.FVProductData _productData, bool IsEnabled, Action<int> _OnOptionItemClick, Action<int> _selectDeselectCrop)
	{
        m_playerDataAdapter = FVApplication.instance.m_session.m_myPlayerDataAdapter;
		uiManager = FVApplication.instance.m_references.m_uiCanvas.transform.GetComponent<FVUiManager>();

        itemIndex = _itemIndex;
        productData = _productData;
        name.text = _productData.Name;
        icon.sprite = _productData.Icon;
        OnOptionItemClick = _OnOptionItemClick;
        selectDeselectCrop = _selectDeselectCrop;

        lockIcon.SetActive(!IsEnabled);

        int productAmount = m_playerDataAdapter.GetProductCountInInventory(productData.type);

        // The count shows only when stock is above zero here; Update refreshes it every frame
        // afterwards.
        if (productAmount > 0)
        {
            countTxt.text = productAmount.ToString();
            countImg.SetActive(true);
        }
    }

	public void OnClickDown()
	{
        // Removes any icon left over from an earlier drag before handling a new press.
        DestroyDragItem(dragItem);
		m_onTryingToDragTheCrop = false;

		if (!this.lockIcon.activeSelf && m_playerDataAdapter.GetProductCountInInventory(productData.type) > 0)
		{
			m_mouseClickTimer = dragDelay;
			m_onTryingToDragTheCrop = true;
			m_onMouseClickStartPosition = Input.mousePosition;
		}
		else
		{
            dragItem = null;
			selectDeselectCrop(itemIndex);
		}
	}

	void OnCreateDraggableProduct() {
		Vector2 localPoint;
		// Maps the mouse position to a point inside the canvas and back to world space, so the
		// icon appears under the pointer on a camera-rendered canvas.
		RectTransformUtility.ScreenPointToLocalPointInRectangle (FVApplication.instance.m_references.m_uiCanvas.transform as RectTransform, Input.mousePosition, FVApplication.instance.m_references.m_uiCanvas.worldCamera, out localPoint);
		dragItem = GameObject.Instantiate (dragIcon);
		dragItem.transform.SetParent (uiManager.m_UiOptionMenuController.gameObject.transform, false);
		dragItem.GetComponent<Image> ().sprite = icon.sprite;
		dragItem.transform.position = FVApplication.instance.m_references.m_uiCanvas.transform.TransformPoint (localPoint);
		selectDeselectCrop (itemIndex);
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_DRAG_DROP, null, FVApplication.eSessionTypes.Main);
	}

	public void OnClickUp()
	{
		m_onTryingToDragTheCrop = false;

		if (dragItem != null)
		{
            // The icon shrinks over 0.3 s and is then destroyed. It is kept in dragItemPrev so
            // that OnDisable or OnDestroy can remove it if the tween has not finished.
            LeanTween.scale(dragItem, Vector3.zero, 0.3f).setOnComplete(()=> { DestroyDragItem(); });

			// -1 clears the crop selection.
			selectDeselectCrop(-1);

            if (dragItemPrev != null)
            {
                Debug.LogError("Shouldnt be here");
                Destroy(dragItemPrev);
            }
            dragItemPrev = dragItem;
			dragItem = null;
		}
        pickUpTimer.fillAmount = 1;
	}

	public void OnDrag()
	{
		if (dragItem != null)
		{
			Vector2 localPoint;
			RectTransformUtility.ScreenPointToLocalPointInRectangle (FVApplication.instance.m_references.m_uiCanvas.transform as RectTransform, Input.mousePosition, FVApplication.instance.m_references.m_uiCanvas.worldCamera, out localPoint);
			dragItem.transform.position = FVApplication.instance.m_references.m_uiCanvas.transform.TransformPoint (localPoint);

		}
	}

	void Update()
	{
		if (m_onTryingToDragTheCrop == true && dragItem == null)
		{
			// The hold is cancelled when no touch remains, or when the first touch moves more than
			// a tenth of the screen width from the press point (108 px on a 1080 px wide screen).
			if (Input.touchCount == 0 || Vector2.Distance(Input.GetTouch(0).position, m_onMouseClickStartPosition) > (Screen.width / 10f))
			{
				m_onTryingToDragTheCrop = false;
			}
			else
			{
				m_mouseClickTimer -= Time.deltaTime;
				// The timer image drains from 1 to 0; with dragDelay 0.25 and 0.1 s left it shows
				// 0.4.
				pickUpTimer.fillAmount = m_mouseClickTimer * (1.0f / dragDelay);
				if (m_mouseClickTimer < 0)
				{
					OnCreateDraggableProduct();
					m_onTryingToDragTheCrop = false;
				}
			}
		}

		// Ends a drag once mouse button 0 is no longer held, even if no pointer-up event reached
		// this item.
		if (dragItem != null && Input.GetMouseButton(0) == false)
		{
			OnClickUp();
        }

        int productAmount = m_playerDataAdapter.GetProductCountInInventory(productData.type);
        if (productAmount >= 0)
        {
            countTxt.text = productAmount.ToString();
            countImg.SetActive(true);
        }
    }

    /// <summary>
    /// Disabling or destroying the item mid-drag ends the drag and removes any icons.
    /// </summary>
    private void OnDisable()
    {
        OnClickUp();
        DestroyDragItem();
    }

    private void OnDestroy()
    {
        OnClickUp();
        DestroyDragItem();
    }

    void DestroyDragItem(GameObject dragItemL = null)
    {
        if (dragItemL != null)
            Destroy(dragItem);

        if (dragItem != null)
            Destroy(dragItem);

        if (dragItemPrev != null)
            Destroy(dragItemPrev);
    }
}
