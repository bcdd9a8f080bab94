// Stand-in for UnityEngine.MonoBehaviour (Unity is not available here): the base of the game's
// scripts; its messages (Awake, Start, Update, ...) are called by the Host frame loop, and it owns
// coroutines and Invoke timers.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		// lifecycle state kept by the Host runtime
		internal bool m_Pending;
		internal bool m_Awoken;
		internal bool m_EnabledState;
		internal bool m_Started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = Host.CallByName(this, methodName, value) as IEnumerator;
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Host.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(Coroutine routine) { Host.StopCoroutine(this, routine, null, null); }
		public void StopCoroutine(IEnumerator routine) { Host.StopCoroutine(this, null, routine, null); }
		public void StopCoroutine(string methodName) { Host.StopCoroutine(this, null, null, methodName); }
		public void StopAllCoroutines() { Host.StopAllCoroutines(this); }

		public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Host.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Host.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Host.CancelInvoke(this, methodName); }
		public bool IsInvoking() { return Host.IsInvoking(this, null); }
		public bool IsInvoking(string methodName) { return Host.IsInvoking(this, methodName); }
	}
}
