/*
 * One selectable product button in a list. Init fills the icon and name, joins the toggle group
 * and switches the toggle on for the selected index, or for index 0 when the selected index is -1.
 * A click plays a tap sound, reports productNum, resets every sibling item's button to the
 * unclicked sprites, then gives this item the clicked sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Model;

public class UiProductItem : MonoBehaviour 
{	
	public Text name;
	public Image icon;
	public Image Bg;
	public Action<int> OnClick;
	public SpriteState clickColor;
	public SpriteState unClickColor;
	public Sprite  firstImg;  
	public Sprite  lastImg;  
    public Toggle  toggle;

    private Color bgColor;

	private FVProductData productData;
	private int productNum;

	public void Init(int _productNum, int _selectedNum, ToggleGroup _togglrGroup, FVProductData _productData, Action<int> _OnClick)
	{
		productNum = _productNum;
		productData = _productData;
		icon.sprite = productData.Icon;
		name.text = _productData.Name;
		OnClick = _OnClick;
		toggle.group =  _togglrGroup;

		// Example: a selected index of 2 turns on only item 2, while -1 turns on item 0.
		if (_selectedNum > -1) {
			if(_selectedNum == _productNum)
			{
				toggle.isOn = true;
			}
		} 
		else{
				if (_productNum == 0)
						{
							toggle.isOn = true;
						}

		}
	}
		
	
	public void OnBtnClick()
	{
		FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP, null,FVApplication.eSessionTypes.Main);
		if(OnClick != null)
		{
			OnClick(productNum);
		}

		// The loop resets this item too, so the clicked sprites must be applied after it.
		foreach (Transform btn in gameObject.transform.parent) {	
			if (btn.GetComponent<Button> () != null) {
				if(btn.GetComponent<UiProductItem>() != null)
				{
							btn.GetComponent<Button> ().spriteState = unClickColor;
							btn.GetComponent<UiProductItem>().Bg.sprite = unClickColor.pressedSprite;
				}
			}
		}

		if (GetComponent<Button> () != null) {
			GetComponent<Button> ().spriteState = clickColor;
			Bg.sprite = clickColor.pressedSprite;
		}

	}
	
}
