/*
 * One finished-product icon in the hover grid. Init stores the product data, index and click
 * callback, sets the icon and registers for touches in mode 2. OnClick reports the product type
 * with fixed XP and count values, then destroys the button. The touch handlers only return early
 * on invalid touches.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Model;

public class UiFinishedProductButton : MonoBehaviour, ITouchReciever
{	
	public Image icon;
	
	int productIndex;
	FVProductData productData;
	Action<eProductType, int, int> OnProductClick;

	public void Init(FVProductData _productData, int _productIndex, Action<eProductType, int, int> _OnProductClick)
	{
		productData = _productData;
		productIndex = _productIndex;
		this.icon.sprite = productData.Icon;
        this.OnProductClick = _OnProductClick;        
        FVApplication.instance.touchEventSender.Register(this, 2);
    }

	public void OnClick()
	{
        Debug.Log("PRODUCT CLICKED.........");
        // The type comes from productData. XP and count are both passed as 2, whatever the product
        // or index.
        OnProductClick(productData.type, 2, 2);
        // Destroy takes effect at the end of the frame, so the button is still a child of the grid
        // while the callbacks run.
        Destroy(gameObject);
    }

    #region TouchDelegates
    public void OnMousePressed(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid)
        {
            return;
        }
    }

    public void OnMouseMoved(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid)
        {
            return;
        }
    }

    public void OnMouseReleased(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid)
        {
            return;
        }
    }
    #endregion
}
