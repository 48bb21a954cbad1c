/*
 * Lists upgradable crops in a Tacticsoft TableView and runs the coin purchase of one upgrade
 * level. Init keeps the product properties with a max level above 1 that the player has unlocked,
 * and fixes the row count. Cells are built or reused from the bigUpgradeSlot template. A purchase
 * checks coins, asks for confirmation, upgrades the product, and re-initialises the remembered
 * cell so its tiles show the new level.
 */
using Model;
using System;
using System.Collections.Generic;
using Tacticsoft;
using UnityEngine;

public class UiCropUpgradeController : MonoBehaviour, ITouchReciever, ITableViewDataSource
{
	public UiCropUpgradeSlot bigUpgradeSlot;

	public TableView tableView;

	private int m_numRows;

	private int m_numInstancesCreated;

	private bool m_isInited;

	private Action m_OnCloseCallback;

	private Dictionary<eProductType, FVProductPropertyData> prodList;

	private List<FVProductPropertyData> upgradableCrops;

	private int upgradedItemRowIndex;

	private UiCropUpgradeSlot selectedCell;

	public bool IsInited
	{
		get
		{
			return this.m_isInited;
		}
	}

	private void Start()
	{
		// Registered in Start and unregistered in OnDestroy, so the pair stays balanced for the
		// object's lifetime.
		FVApplication.instance.touchEventSender.Register(this, 9);
		this.tableView.dataSource = this;
	}

	private void OnDestroy()
	{
		FVApplication.instance.touchEventSender.UnRegister(this);
	}

	public void Init(Action onBackButtonClicked)
	{
		this.prodList = FVApplication.instance.m_references.m_serverData.ProductPropertyData;
		this.m_OnCloseCallback = onBackButtonClicked;
		this.upgradableCrops = new List<FVProductPropertyData>();
		this.PopulateUpgradePanel();
		// The row count is fixed here; ResetAndShow does not change it.
		this.m_numRows = this.upgradableCrops.Count;
		this.m_isInited = true;
	}

	public void ResetAndShow()
	{
		this.PopulateUpgradePanel();
	}

	private void PopulateUpgradePanel()
	{
		foreach (KeyValuePair<eProductType, FVProductPropertyData> current in this.prodList)
		{
			// Crops with a single level have nothing to upgrade and are left out.
			if (current.Value.GetMaxLevel() > 1 && FVApplication.instance.m_session.m_myPlayerDataAdapter.IsProductUnlocked(current.Value.Type))
			{
				this.upgradableCrops.Add(current.Value);
			}
		}
	}

	public void OnCloseClicked()
	{
		if (this.m_OnCloseCallback != null)
		{
			this.m_OnCloseCallback();
		}
	}

	private void OnPurchaseUpgradeClicked(int rowIndex, UiCropUpgradeLevels selectedLevel)
	{
		this.upgradedItemRowIndex = rowIndex;
		this.selectedCell = selectedLevel.Parent;
		// The cost is looked up by the chosen tile's level in the parent slot's cost array.
		int upgradeCost = selectedLevel.Parent.Data.CostOfUpgradePerLevel[selectedLevel.Level];
		bool hasEnoughCoins = FVApplication.instance.m_session.m_myPlayerDataAdapter.IsCurrencyAvailable(eCurrency.COINS, upgradeCost);
		// With too few coins, only the coins-required popup appears and no confirmation is asked.
		if (!hasEnoughCoins)
		{
			FVApplication.instance.m_session.ShowCoinsRequiredPopup(upgradeCost);
		}
		else
		{
			FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithYesNoButton(string.Empty, "Would you like to Upgrade with " + upgradeCost + " Coins!", delegate(object obj)
			{
				FVApplication.instance.EnableMiniLoadingScreen(true);
				// The mini loading screen spans the server upgrade and is hidden in the completion
				// callback before the list and cell are rebuilt.
				FVApplication.instance.m_session.m_myPlayerDataAdapter.UpgradeProduct(selectedLevel.Parent.Data.Type, delegate
				{
					FVApplication.instance.EnableMiniLoadingScreen(false);
					this.ResetAndShow();
					// Re-initialising the stored cell with its row's data rebuilds its level tiles
					// against the new current level.
					this.selectedCell.Init(this.upgradedItemRowIndex, this.upgradableCrops[this.upgradedItemRowIndex], new Action<int, UiCropUpgradeLevels>(this.OnPurchaseUpgradeClicked));
				});
			}, null, null);
		}
	}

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
		// The move is marked as used only while this panel's object is active.
		if (base.gameObject.activeSelf)
		{
			touchData.SetAsUsed();
		}
	}

	public void OnMouseReleased(Vector3 touchPosition, TouchProps touchData)
	{
		if (touchData.isInValid)
		{
			return;
		}
	}

	public int GetNumberOfRowsForTableView(TableView _tableView)
	{
		return this.m_numRows;
	}

	public float GetHeightForRowInTableView(TableView tableView, int row)
	{
		// Every row takes the template's height.
		return (this.bigUpgradeSlot.transform as RectTransform).rect.height;
	}

	public TableViewCell GetCellForRowInTableView(TableView tableView, int row)
	{
		// A pooled cell is reused when available; otherwise a new one is made and named with a
		// running count, such as "VisibleCounterCellInstance_3".
		UiCropUpgradeSlot uiCropUpgradeSlot = tableView.GetReusableCell(this.bigUpgradeSlot.reuseIdentifier) as UiCropUpgradeSlot;
		if (uiCropUpgradeSlot == null)
		{
			uiCropUpgradeSlot = UnityEngine.Object.Instantiate<UiCropUpgradeSlot>(this.bigUpgradeSlot);
			uiCropUpgradeSlot.name = "VisibleCounterCellInstance_" + ++this.m_numInstancesCreated;
		}
		// Init runs on every fetch, because a reused cell may still hold another row's data.
		uiCropUpgradeSlot.Init(row, this.upgradableCrops[row], new Action<int, UiCropUpgradeLevels>(this.OnPurchaseUpgradeClicked));
		return uiCropUpgradeSlot;
	}

	public void TableViewCellVisibilityChanged(int row, bool isVisible)
	{
		Debug.LogError(string.Format("Row {0} visibility changed to {1}", row, isVisible));
	}
}
