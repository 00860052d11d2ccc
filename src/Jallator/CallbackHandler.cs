using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
namespace Jallator
{
	/// <summary>
	///   Event arguments for a callback event.
	/// </summary>
	public class CallbackEventData
	{
	}
	/// <summary>
	///   A definition for everyone who can emit and listen to callbacks.
	/// </summary>
	public abstract class CallbackHandler : MonoBehaviour
	{
		/// <summary>
		///   An entry with an event id and a callback.
		/// </summary>
		[Serializable]
		public class Entry
		{
			/// <summary>
			/// Matched by exact string equality in Execute, RegisterListener and RemoveListener.
			/// </summary>
			public string eventID;

			public CallbackHandler.CallbackEvent callback;
		}
		/// <summary>
		///   A dynamic callback with the event data as arguments.
		/// </summary>
		[Serializable]
		public class CallbackEvent : UnityEvent<CallbackEventData>
		{
		}

		/// <summary>
		/// Hidden so listeners are only added through RegisterListener, which keeps one entry per
		/// event id.
		/// </summary>
		[HideInInspector]
		public List<CallbackHandler.Entry> delegates;

		/// <summary>
		///     Abstract name of registered callback events.
		/// </summary>
		public abstract string[] Callbacks
		{
			get;
		}

		/// <summary>
		///   Executes all registered callbacks to a given event id and passes an event data.
		/// </summary>
		/// <param name="eventID"></param>
		/// <param name="eventData"></param>
		protected void Execute(string eventID, CallbackEventData eventData)
		{
			if (this.delegates != null)
			{
				// Count is read once, so entries added by a callback during this pass are not
				// invoked until the next Execute.
				int index = 0;
				int count = this.delegates.Count;
				while (index < count)
				{
					CallbackHandler.Entry entry = this.delegates[index];
					// A null callback is skipped rather than thrown on, which covers entries built
					// by hand in serialized data.
					if (entry.eventID == eventID && entry.callback != null)
					{
						entry.callback.Invoke(eventData);
					}
					index++;
				}
			}
		}

		/// <summary>
		///   Attach a listener to the given event.
		/// </summary>
		/// <param name="eventID"></param>
		/// <param name="call"></param>
		public void RegisterListener(string eventID, UnityAction<CallbackEventData> call)
		{
			// Created lazily so a handler with no listeners never allocates the list.
			if (this.delegates == null)
			{
				this.delegates = new List<CallbackHandler.Entry>();
			}
			CallbackHandler.Entry entry = null;
			// Reuses the first entry with this id so all listeners for one event share a single
			// UnityEvent.
			for (int i = 0; i < this.delegates.Count; i++)
			{
				CallbackHandler.Entry candidate = this.delegates[i];
				if (candidate.eventID == eventID)
				{
					entry = candidate;
					break;
				}
			}
			if (entry == null)
			{
				entry = new CallbackHandler.Entry();
				entry.eventID = eventID;
				entry.callback = new CallbackHandler.CallbackEvent();
				this.delegates.Add(entry);
			}
			else if (entry.callback == null)
			{
				entry.callback = new CallbackHandler.CallbackEvent();
			}
			entry.callback.AddListener(call);
		}

		/// <summary>
		///   Remove a registered callback.
		/// </summary>
		/// <param name="eventID"></param>
		/// <param name="call"></param>
		public void RemoveListener(string eventID, UnityAction<CallbackEventData> call)
		{
			if (this.delegates == null)
			{
				return;
			}
			for (int i = 0; i < this.delegates.Count; i++)
			{
				CallbackHandler.Entry entry = this.delegates[i];
				if (entry.eventID == eventID)
				{
					// Walks every entry, not just the first match, so duplicate ids from
					// serialized data are cleaned as well; a null delegates list is a no-op.
					entry.callback.RemoveListener(call);
				}
			}
		}
	}
}
