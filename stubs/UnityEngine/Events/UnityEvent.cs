// Stand-in for UnityEngine.Events (Unity is not available here): UnityAction delegates and
// UnityEvent lists of listeners that Invoke calls in order (a throwing listener is logged).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized]
		internal readonly List<Delegate> m_Listeners = new List<Delegate>();

		public void RemoveAllListeners() { m_Listeners.Clear(); }

		public int GetListenerCount() { return m_Listeners.Count; }

		protected void Add(Delegate d) { m_Listeners.Add(d); }

		protected void Remove(Delegate d)
		{
			// Only the last matching entry is removed, so a listener added twice still runs once,
			// while Unity's RemoveListener removes every entry that matches.
			int i = m_Listeners.LastIndexOf(d);
			if (i >= 0) m_Listeners.RemoveAt(i);
		}

		protected void Call(params object[] args)
		{
			foreach (Delegate d in m_Listeners.ToArray())
			{
				try
				{
					d.DynamicInvoke(args);
				}
				catch (System.Reflection.TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
				}
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }
		public void Invoke() { Call(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Remove(call); }
		public void Invoke(T0 arg0) { Call(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { Add(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
		public void Invoke(T0 arg0, T1 arg1) { Call(arg0, arg1); }
	}
}
