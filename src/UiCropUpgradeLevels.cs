/*
 * Shows one upgrade level inside a crop slot: its title, production amount, price, and one of
 * three states. Init reads the parent slot's Data and picks the state by comparing this level with
 * the product's current level. Clicking buy forwards this tile to the parent's OnUpgrade with the
 * slot's row index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiCropUpgradeLevels : MonoBehaviour
{
	public Text titleUpgrade;

	public Text titleUpgraded;

	public Text titleLocked;

	public Text upgradeMessage;

	public Text lockedMessage;

	public Text price;

	public GameObject upgrade;

	public GameObject upgraded;

	public GameObject upgradeLocked;

	public Button buyButton;

	private int level;

	private UiCropUpgradeSlot parent;

	public int Level
	{
		get
		{
			return this.level;
		}
	}

	public UiCropUpgradeSlot Parent
	{
		get
		{
			return this.parent;
		}
	}

	public void Init(UiCropUpgradeSlot _parent, int _level)
	{
		this.parent = _parent;
		this.level = _level;
		// Titles are 1-based, so level 0 reads "Upgrade 1".
		string title = "Upgrade " + (_level + 1);
		this.titleLocked.text = title;
		this.titleUpgraded.text = title;
		this.titleUpgrade.text = title;
		string productionText = string.Concat(new object[]
		{
			"Produces ",
			this.parent.Data.ProductionQuantityPerLevel[_level],
			" ",
			this.parent.Data.Type.ToString().ToLower()
		});
		this.lockedMessage.text = productionText;
		this.upgradeMessage.text = productionText;
		this.price.text = this.parent.Data.CostOfUpgradePerLevel[_level].ToString();
		int currentLevel = this.parent.Data.GetCurrentLevel();
		// With a current level of 2, levels 0 and 1 show as upgraded, level 2 can be bought and
		// levels 3 and up are locked.
		if (currentLevel - 1 >= this.level)
		{
			this.upgrade.SetActive(false);
			this.upgraded.SetActive(true);
			this.upgradeLocked.SetActive(false);
		}
		else
		{
			if (currentLevel == this.level)
			{
				this.upgrade.SetActive(true);
				this.upgraded.SetActive(false);
				this.upgradeLocked.SetActive(false);
			}
			else
			{
				this.upgrade.SetActive(false);
				this.upgraded.SetActive(false);
				this.upgradeLocked.SetActive(true);
			}
		}
	}

	public void OnUpgradeClick()
	{
		if (this.parent.OnUpgrade != null)
		{
			// The tile passes itself so the handler can read Level and Parent.
			this.parent.OnUpgrade(this.parent.index, this);
		}
	}

	public void EnableBuyButton(bool enable)
	{
		this.buyButton.interactable = enable;
	}
}
