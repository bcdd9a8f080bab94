// Stand-in for UnityEngine's yield instructions, Coroutine and AsyncOperation (Unity is not
// available here): the Host frame loop reads them to decide when a coroutine goes on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal double m_ResumeAt;
		internal int m_FixedCount;
		internal int m_Frame;
		internal bool m_Done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float m_Until;

		public WaitForSecondsRealtime(float time) { m_Until = Time.realtimeSinceStartup + time; }

		public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_Until; } }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;

		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }

		public override bool keepWaiting { get { return !m_Predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;

		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }

		public override bool keepWaiting { get { return m_Predicate(); } }
	}

	// A scene load started by SceneManager.LoadSceneAsync: progress rises over the next frames and
	// stops at 0.9 until allowSceneActivation is true; then the scene is built and isDone turns true.
	public class AsyncOperation : YieldInstruction
	{
		internal string m_SceneName;

		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }

		public event Action<AsyncOperation> completed;

		internal void Complete()
		{
			progress = 1f;
			isDone = true;
			completed?.Invoke(this);
		}
	}
}
