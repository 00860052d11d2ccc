/*
 * Runs queued enumerators strictly one after another as coroutines on the owning MonoBehaviour.
 * Start launches a loop that polls the queue once a frame; Stop ends that loop, and Start must
 * come first so Stop has a coroutine to stop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Jallator
{
	/// <summary>
	///   Queue for running multiple coroutines sequentially.
	/// </summary>
	public class CoroutineQueue
	{
		private MonoBehaviour m_Owner;

		private Coroutine m_InternalCoroutine;

		private Queue<IEnumerator> actions = new Queue<IEnumerator>();

		public CoroutineQueue(MonoBehaviour aCoroutineOwner)
		{
			this.m_Owner = aCoroutineOwner;
		}

		public void Start()
		{
			this.m_InternalCoroutine = this.m_Owner.StartCoroutine(this.Process());
		}

		public void Stop()
		{
			this.m_Owner.StopCoroutine(this.m_InternalCoroutine);
			this.m_InternalCoroutine = null;
		}

		public void EnqueueAction(IEnumerator aAction)
		{
			this.actions.Enqueue(aAction);
		}

		private IEnumerator Process()
		{
			while (true)
			{
				if (this.actions.Count > 0)
				{
					// Yielding the started coroutine suspends the loop until that action
					// completes.
					yield return this.m_Owner.StartCoroutine(this.actions.Dequeue());
				}
				else
				{
					yield return null;
				}
			}
		}
	}
}
