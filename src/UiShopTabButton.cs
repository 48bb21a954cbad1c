/*
 * A store tab button. Init sets its classification, icon and label; a click plays the tap sound,
 * then passes the classification to the callback, which the shop wires to ChangePanel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiShopTabButton : MonoBehaviour
{
	public Model.ePlacableUnitClassificationInStore buttonType;

	public Text name;
	public Image icon;
	public Action<Model.ePlacableUnitClassificationInStore> OnClick;

	public void Init(Model.ePlacableUnitClassificationInStore _buttonType, Sprite _icon, Action<Model.ePlacableUnitClassificationInStore> _OnClick)
	{
		buttonType = _buttonType;
		icon.sprite = _icon;
		// The label is the enum name with underscores turned into spaces, so A_B shows as "A B".
		name.text = buttonType.ToString().Replace('_', ' ');
		OnClick = _OnClick;
	}

	public void OnTabClick()
	{
		FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP);

		if (OnClick != null)
		{
			OnClick(buttonType);
		}
	}
}
