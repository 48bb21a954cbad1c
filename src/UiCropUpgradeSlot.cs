/*
 * A table row for one crop, showing its icon and name plus one level tile per entry in
 * CostOfUpgradePerLevel. Init stores the row index, data and upgrade callback, which the tiles
 * read back through this slot, and then rebuilds the tiles.
 */
using Model;
using System;
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;

public class UiCropUpgradeSlot : TableViewCell
{
	public GameObject smallUpgradeSlot;

	public Transform upgradeSlotParent;

	public Image icon;

	public Text itemName;

	public ScrollRect scrollView;

	[HideInInspector]
	public int index;

	public FVProductPropertyData Data;

	public Action<int, UiCropUpgradeLevels> OnUpgrade;

	public void Init(int _index, FVProductPropertyData _Data, Action<int, UiCropUpgradeLevels> _OnUpgrade)
	{
		this.index = _index;
		this.OnUpgrade = _OnUpgrade;
		this.Data = _Data;
		FVProductData product = FVApplication.instance.m_session.GetProduct(this.Data.Type);
		// With no product, the icon keeps whatever sprite it had.
		if (product != null)
		{
			this.icon.sprite = product.Icon;
		}
		this.itemName.text = this.Data.Type.ToString();
		this.PopulateUpgradeSlot();
	}

	public void PopulateUpgradeSlot()
	{
		// Old tiles are removed first, since cells are reused and re-initialised.
		FVUtilities.DeleteAllChildren(this.upgradeSlotParent);
		for (int i = 0; i < this.Data.CostOfUpgradePerLevel.Length; i++)
		{
			GameObject levelTile = UnityEngine.Object.Instantiate<GameObject>(this.smallUpgradeSlot);
			levelTile.transform.SetParent(this.upgradeSlotParent, false);
			// Each tile gets its array position as its level.
			levelTile.GetComponent<UiCropUpgradeLevels>().Init(this, i);
		}
	}
}
