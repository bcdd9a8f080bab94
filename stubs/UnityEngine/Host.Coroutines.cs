// Stand-in-only runtime (Unity is not available here): the coroutine scheduler (null,
// WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate, nested IEnumerator, CustomYieldInstruction,
// Coroutine, AsyncOperation) and the Invoke / InvokeRepeating timers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Host
	{
		enum Phase { Fixed, Normal, EndOfFrame }

		sealed class InvokeEntry
		{
			public MonoBehaviour Owner;
			public string Method;
			public double At;
			public float Rate;
		}

		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			// A null routine is logged here and gives null, where Unity's StartCoroutine throws a
			// NullReferenceException.
			if (routine == null)
			{
				Debug.LogError("StartCoroutine: the routine is null.");
				return null;
			}
			if (owner == null || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner?.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
			c.m_Stack.Push(routine);
			s_Coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutine(MonoBehaviour owner, Coroutine coroutine, IEnumerator routine, string methodName)
		{
			foreach (Coroutine c in s_Coroutines)
				if (c.m_Owner == owner && (c == coroutine || (routine != null && c.m_Routine == routine) || (methodName != null && c.m_MethodName == methodName)))
					c.m_Done = true;
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_Coroutines)
				if (ReferenceEquals(c.m_Owner, owner)) c.m_Done = true;
		}

		// Runs the coroutine until it yields something to wait for, or ends.
		static void Advance(Coroutine c)
		{
			while (c.m_Stack.Count > 0 && !c.m_Done)
			{
				IEnumerator e = c.m_Stack.Peek();
				bool more;
				try
				{
					more = e.MoveNext();
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
					c.m_Done = true;
					return;
				}
				if (c.m_Done) return;
				if (!more)
				{
					c.m_Stack.Pop();
					continue;
				}
				object y = e.Current;
				if (y is IEnumerator nested)
				{
					c.m_Stack.Push(nested);
					continue;
				}
				c.m_Wait = y;
				c.m_Frame = Time.frameCount;
				c.m_FixedCount = s_FixedCount;
				if (y is WaitForSeconds w) c.m_ResumeAt = s_Time + w.m_Seconds;
				return;
			}
			c.m_Done = true;
		}

		static bool Ready(Coroutine c, Phase phase)
		{
			object w = c.m_Wait;
			if (phase == Phase.EndOfFrame) return w is WaitForEndOfFrame;
			if (phase == Phase.Fixed) return w is WaitForFixedUpdate && s_FixedCount > c.m_FixedCount;
			if (w is WaitForEndOfFrame || w is WaitForFixedUpdate || c.m_Frame == Time.frameCount) return false;
			if (w is WaitForSeconds) return s_Time >= c.m_ResumeAt - 1E-6;
			if (w is Coroutine other) return other.m_Done;
			if (w is AsyncOperation op) return op.isDone;
			return true;
		}

		static void RunCoroutines(Phase phase)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done) continue;
				if (c.m_Owner == null || !c.m_Owner.m_GameObject.activeInHierarchy)
				{
					c.m_Done = true;
					continue;
				}
				if (Ready(c, phase)) Advance(c);
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, At = s_Time + Math.Max(0f, time), Rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			s_Invokes.RemoveAll(e => ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return s_Invokes.Exists(e => ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method));
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (!s_Invokes.Contains(e)) continue;
				if (e.Owner == null)
				{
					s_Invokes.Remove(e);
					continue;
				}
				if (e.At > s_Time + 1E-6) continue;
				if (e.Rate > 0f) e.At += e.Rate;
				else s_Invokes.Remove(e);
				if (!Send(e.Owner, e.Method, null, false))
					Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
			}
		}
	}
}
