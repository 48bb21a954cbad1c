/*
 * Shows a buddy's picture and name, and on click runs the visit-farm action given to Init, if one
 * was set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiBuddyButton : MonoBehaviour
{
	public Image dp;
	public Text name;
	private Action onVisitFarm;

	public void Init(Sprite _dp, string _name, Action _onVisitFarm)
	{
		dp.sprite = _dp;
		name.text = _name;
		onVisitFarm = _onVisitFarm;
	}

	public void OnvisitFarmClick()
	{
		if (onVisitFarm != null)
		{
			onVisitFarm();
		}
	}
}
