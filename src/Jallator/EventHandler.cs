using System;
using System.Collections.Generic;

namespace Jallator
{
	/// <summary>
	/// Named events between the login system and its windows. Handlers whose window has been
	/// destroyed are skipped.
	/// </summary>
	public static class EventHandler
	{
		static readonly Dictionary<string, List<Action>> handlers = new Dictionary<string, List<Action>>();

		public static void Register(string eventName, Action handler)
		{
			if (!handlers.ContainsKey(eventName)) {
				handlers[eventName] = new List<Action>();
			}
			handlers[eventName].Add(handler);
		}

		public static void Execute(string eventName)
		{
			if (!handlers.ContainsKey(eventName)) {
				return;
			}
			handlers[eventName].RemoveAll(h => h.Target is UnityEngine.Object && (UnityEngine.Object)h.Target == null);
			foreach (Action handler in handlers[eventName].ToArray()) {
				handler();
			}
		}
	}
}
