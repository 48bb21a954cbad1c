/*
 * Map unit for buildings that can expire. Each frame it runs the base unit update. Once the player
 * data reports the building as both going to expire and expired, it passes itself to the expiry
 * callback, plays the removal particles at its position and destroys its game object.
 */
using UnityEngine;
using Model;
using Q.Utils;

public class FVStaticBuildingsUnitOnMap : FVUnitOnMap
{
	System.Action<FVUnitOnMap> m_onExpiredCallback;
	public FVStaticBuildingsUnitOnMap ( Delegates.GetProductData getProductDataDelegate, Delegates.CollectItem collectCompletedItem, System.Action<FVUnitOnMap, Model.eProductType, System.Action < bool >> addItemToQueue, System.Action<FVUnitOnMap> onExpiredCallback) : base (getProductDataDelegate, collectCompletedItem, addItemToQueue)
	{
		m_onExpiredCallback = onExpiredCallback;
	}

	public override void Update()
	{
		//update values
		if (m_placedUnitPlayerData == null)
			return;

		if (m_GO == null)
			return;

		base.Update();
		if ( m_placedUnitPlayerData.IsGoingToExpire() && m_placedUnitPlayerData.IsExpired() )
		{
			if (m_onExpiredCallback != null)
				m_onExpiredCallback(this);
			FVApplication.instance.particleManager.PlayParticles (m_placableUnitData.renderSettings.onBuildingRemovedAfterExpiry , m_GO.transform.position, true);
			GameObjectUtils.SafeDestroySelf (m_GO);
		}
	}
}
