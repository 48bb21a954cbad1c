/*
 * Dispatches events keyed by an int event type and defers most work to UpdateEvents. attach and
 * detach only queue registration requests, and the raiseSync overloads only queue events.
 * UpdateEvents moves queued events into the current batch and applies pending registrations. It
 * then fires broadcast events to every delegate for their type, and after that fires direct events
 * to their single receiver. raiseASync skips the queues and calls handlers immediately, using the
 * registrations applied by the last UpdateEvents. Events raised by a handler during a batch wait
 * for the following UpdateEvents.
 */
using System.Collections.Generic;


namespace Q.Game
{
	public class QEventManager
	{
		public delegate void OnEventDelegate(QIEvent evnt);

		public class EventCallbacksRegisteration
		{
			public bool isAddRequest;
			public int eventType;
			public OnEventDelegate callbackDelegate;
		}

		public class EventCallbackGroup
		{
			public QIEvent evnt;
			public OnEventDelegate callbackDelegate;
		}

		/// <summary>
		/// Multicast holder for one event type; its delegates run in the order they were attached.
		/// </summary>
		public class CallBacksGroup
		{
			public event OnEventDelegate callbacks;

			public void FireEvent(QIEvent ev)
			{
				if (callbacks != null)
				{
					callbacks(ev);
				}
			}

		}

		private Dictionary<int, CallBacksGroup> m_EventCallbackGroupDictionary = new Dictionary<int, CallBacksGroup>();
		/// <summary>
		/// Pending attach and detach requests, applied in queue order, so a detach queued after an
		/// attach in the same frame cancels it.
		/// </summary>
		private List<EventCallbacksRegisteration> m_eventCallbacksRegisteration = new List<EventCallbacksRegisteration>();
		private List<QIEvent> m_Events = new List<QIEvent>();
		/// <summary>
		/// raiseSync adds here rather than to m_Events, so raising from inside a handler never
		/// modifies the list being iterated.
		/// </summary>
		private List<QIEvent> m_NextEvents = new List<QIEvent>();
		private List<EventCallbackGroup> m_DirectEvents = new List<EventCallbackGroup>();
		private List<EventCallbackGroup> m_NextDirectEvents = new List<EventCallbackGroup>();

		public QEventManager()
		{
			Reset();
		}

		~QEventManager()
		{
			Reset();
		}

		public void Reset()
		{
			m_EventCallbackGroupDictionary.Clear();
			m_eventCallbacksRegisteration.Clear();
			m_Events.Clear();
			m_NextEvents.Clear();
			m_DirectEvents.Clear();
			m_NextDirectEvents.Clear();
		}

		/// <summary>
		/// No handler is added until the next UpdateEvents, so an immediate raiseASync before then
		/// will not reach it. Attaching the same delegate twice makes it fire twice.
		/// </summary>
		public void attach(int eventType, OnEventDelegate eventReceiver)
		{
			EventCallbacksRegisteration eventRegisteration = new EventCallbacksRegisteration();
			eventRegisteration.isAddRequest = true;
			eventRegisteration.eventType = eventType;
			eventRegisteration.callbackDelegate = eventReceiver;		
			m_eventCallbacksRegisteration.Add(eventRegisteration);
		}

		public void detach(int eventType, OnEventDelegate eventReceiver)
		{
			EventCallbacksRegisteration eventRegisteration = new EventCallbacksRegisteration();
			eventRegisteration.isAddRequest = false;
			eventRegisteration.eventType = eventType;
			eventRegisteration.callbackDelegate = eventReceiver;		
			m_eventCallbacksRegisteration.Add(eventRegisteration);
		}

		public void raiseSync(QIEvent ev)
		{
			m_NextEvents.Add(ev);
		}

		public  void raiseSync(QIEvent ev, QIEventRecv receiver)
		{
			QDebug.Assert(receiver != null, string.Empty);

			EventCallbackGroup directEvent = new EventCallbackGroup();
			directEvent.evnt = ev;
			// Stores the receiver's OnEvent method; that method alone handles the event, not the
			// handlers attached for its type.
			directEvent.callbackDelegate = receiver.OnEvent;

			m_NextDirectEvents.Add(directEvent);
		}

		public void raiseSync(QIEvent ev, OnEventDelegate receiver)
		{

            QDebug.Assert(receiver != null, string.Empty);

			EventCallbackGroup directEvent = new EventCallbackGroup();
			directEvent.evnt = ev;
			directEvent.callbackDelegate = receiver;

			m_NextDirectEvents.Add(directEvent);
		}


		/// <summary>
		/// Fires immediately to the handlers registered as of the last UpdateEvents; queued attach
		/// and detach requests are not applied yet.
		/// </summary>
		public void raiseASync(QIEvent ev)
		{
			QDebug.Assert(ev != null, string.Empty);
            if (m_EventCallbackGroupDictionary.ContainsKey(ev.type))
            {
                CallBacksGroup callbackGroup = m_EventCallbackGroupDictionary[ev.type];
				if (callbackGroup != null)
				{
					callbackGroup.FireEvent(ev);
				}
			}
		}

		public void raiseASync(QIEvent ev, QIEventRecv reciever)
		{
			if (reciever != null)
			{
				reciever.OnEvent(ev);
			}
		}

		public void raiseASync(QIEvent ev, OnEventDelegate reciever)
		{
			if (reciever != null)
			{
				reciever(ev);
			}
		}

		public void UpdateEvents()
		{
			// Moving the next-lists into the current batch before firing keeps events raised
			// during this call for the next call.
			m_Events.AddRange(m_NextEvents);
            m_DirectEvents.AddRange(m_NextDirectEvents);
			m_NextEvents.Clear();
			m_NextDirectEvents.Clear();

            // Ideally this has to be pushed AFTER firing!!
            // i.e. A subscribing to B and raising C in its callback, will subscribe to B's fire
			UpdateEventRecievers();


			foreach (QIEvent evnt in m_Events)
			{
                if (m_EventCallbackGroupDictionary.ContainsKey(evnt.type))
				{
                    CallBacksGroup callbackGroup = m_EventCallbackGroupDictionary[evnt.type];
					if (callbackGroup != null)
					{
                        callbackGroup.FireEvent(evnt);
                    }
				}
			}
			// Direct events run after all broadcast events of the same batch.
			foreach (EventCallbackGroup eventCallbackGroup in m_DirectEvents)
			{
                // A direct event is delivered only if its type has a group entry, meaning
                // something was attached to that type at some point. The group may be empty again
                // after detach.
                if (m_EventCallbackGroupDictionary.ContainsKey(eventCallbackGroup.evnt.type))
				{
					eventCallbackGroup.callbackDelegate(eventCallbackGroup.evnt);
				}
			}

			m_Events.Clear();
			m_DirectEvents.Clear();
		}

		protected void ClearEventsFromQueue()
		{
			m_Events.Clear();
			m_NextEvents.Clear();
			m_DirectEvents.Clear();
			m_NextDirectEvents.Clear();
		}

		/// <summary>
		/// Detaching from an unknown type, or a delegate not in the group, has no effect; the
		/// request list is emptied afterwards either way.
		/// </summary>
		protected void UpdateEventRecievers()
		{
			if (m_eventCallbacksRegisteration.Count > 0)
			{
				foreach (EventCallbacksRegisteration evRegistertation in m_eventCallbacksRegisteration)
				{
					if (evRegistertation.isAddRequest)
					{
						if (m_EventCallbackGroupDictionary.ContainsKey(evRegistertation.eventType))
						{
							m_EventCallbackGroupDictionary[evRegistertation.eventType].callbacks += evRegistertation.callbackDelegate;
						} else
						{
							m_EventCallbackGroupDictionary[evRegistertation.eventType] = new CallBacksGroup();
							m_EventCallbackGroupDictionary[evRegistertation.eventType].callbacks += evRegistertation.callbackDelegate;
						}
					} else
					{
						if (m_EventCallbackGroupDictionary.ContainsKey(evRegistertation.eventType))
						{
							m_EventCallbackGroupDictionary[evRegistertation.eventType].callbacks -= evRegistertation.callbackDelegate;
						}
					}
				}
			}
			m_eventCallbacksRegisteration.Clear();
		}
	}
}
