/*
 * Acts as a static, process-wide notification hub. Gameplay and input code call the raise methods,
 * which pass the argument to every subscriber of the matching static event and do nothing when no
 * one is subscribed. Error reports go through a separate single-slot observer instead of an event.
 * Clear drops every event subscriber at once and is run by FVApplication's restart sequence, so
 * listeners must subscribe again after a restart.
 */
using System;
using UnityEngine;

namespace Delegates
{
	public class FVDelegatesAndEvents
	{

		/// <summary>
		/// Holds one error observer, not a multicast list: each SetErrorMessageObserver call
		/// replaces the previous one. Clear leaves it untouched, so it survives a restart.
		/// </summary>
		static Action<int, string> m_errorMessageObserver = null;

        public static event System.Action<Model.eProductType> OnProductCollected_Event;

        public static event System.Action<FVUnitOnMap> OnNewUnitPlacedOnMap_Event;

        public static event System.Action<FVUnitOnMap> OnBuildingsMovedOnMap_Event;

        public static event System.Action OnTruckShipmentShipped_Event;

		public static event System.Action OnBuildingUpgraded_Event;

		public static event System.Action OnProductUpgraded_Event;

		public static event System.Action<int> OnNewLevelReached_Event;

		public static event System.Action<Collider> OnUserClicked_Event;

		public static event System.Action<Collider> OnUserPressed_Event;

		public static event OnPlacedUnitClicked eventOnPlacedUnitClicked_Event;

		/// <summary>
		/// Field-like events can be written as fields inside their declaring class, so assigning
		/// null here removes all handlers of every event but leaves the error observer.
		/// </summary>
		public static void Clear()
		{
			OnProductCollected_Event			= null;

			OnNewUnitPlacedOnMap_Event 			= null;

			OnBuildingsMovedOnMap_Event 		= null;

			OnTruckShipmentShipped_Event		= null;

			OnBuildingUpgraded_Event			= null;
			
			OnProductUpgraded_Event				= null;

			OnNewLevelReached_Event				= null;

			OnUserClicked_Event					= null;

			OnUserPressed_Event					= null;

			eventOnPlacedUnitClicked_Event		= null;
		}

		public static void SetErrorMessageObserver(Action<int, string> observer)
		{
			m_errorMessageObserver = observer;
		}
		
		
		/// <summary>
		/// Forwards severity and message to the registered observer; with no observer the report is
		/// dropped and QDebug.Assert is called with false.
		/// </summary>
		public static void OnErrorOccurred(int errorSeverity, string errorMessage)
		{
			if(m_errorMessageObserver != null)
			{
				m_errorMessageObserver(errorSeverity, errorMessage);
			}
			else
			{
                QDebug.Assert(false, string.Empty);
			}
		}

        public static void OnProductCollected(Model.eProductType type)
        {
            if (OnProductCollected_Event != null)
            {
                OnProductCollected_Event(type);
            }
        }

        /// <summary>
        /// Raises OnNewUnitPlacedOnMap_Event; the raise method and the event carry different names,
        /// so search by event name when adding listeners.
        /// </summary>
        public static void OnNewBuildingPlacedOnMap(FVUnitOnMap unit)
        {
            if (OnNewUnitPlacedOnMap_Event != null)
            {
                OnNewUnitPlacedOnMap_Event(unit);
            }
        }

        public static void OnBuildingMovedOnMap(FVUnitOnMap unit)
        {
            if (OnBuildingsMovedOnMap_Event != null)
            {
                OnBuildingsMovedOnMap_Event(unit);
            }
        }

        public static void OnTruckShipmentShipped()
        {
            if (OnTruckShipmentShipped_Event != null)
            {
                OnTruckShipmentShipped_Event();
            }
        }

		public static void OnBuildingUpgraded()
		{
			if (OnBuildingUpgraded_Event != null)
			{
				OnBuildingUpgraded_Event();
			}
		}

		public static void OnProductUpgraded()
		{
			if (OnProductUpgraded_Event != null)
			{
				OnProductUpgraded_Event();
			}
		}

		public static void OnNewLevelReached(int newLevelNumber)
		{
			if (OnNewLevelReached_Event != null)
			{
				OnNewLevelReached_Event(newLevelNumber);
			}
		}

		/// <summary>
		/// A tap raises OnUserClicked_Event, while OnUserPressed raises a separate event, so
		/// listeners can tell the two gestures apart.
		/// </summary>
		public static void OnUserTapped(Collider collider)
		{
			if (OnUserClicked_Event != null)
			{
				OnUserClicked_Event(collider);
			}
		}

		public static void OnUserPressed(Collider collider)
		{
			if (OnUserPressed_Event != null)
			{
				OnUserPressed_Event(collider);
			}
		}

		public static void OnPlacedUnitClicked(FVUnitOnMap unit)
		{
			if(eventOnPlacedUnitClicked_Event != null)
			{
				eventOnPlacedUnitClicked_Event(unit);
			}
		}
	}
}
