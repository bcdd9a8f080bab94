// Stand-in for the MovementEffects (MEC) coroutine package (not available here): Timing runs
// IEnumerator<float> coroutines on the frame loop. Each yielded float is the time (Time.time) until
// which the coroutine waits; WaitForSeconds(t) gives now + t, and 0 waits for the next frame. The
// coroutines live on one Timing object made on first use; a scene load destroys it with them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
	public class Timing : MonoBehaviour
	{
		private class Routine
		{
			public IEnumerator<float> body;
			public float until;
			public bool done;
		}

		private static Timing instance;
		private readonly List<Routine> routines = new List<Routine>();

		private static Timing Instance
		{
			get
			{
				if (instance == null) instance = new GameObject("Movement Effects").AddComponent<Timing>();
				return instance;
			}
		}

		// Runs the coroutine up to its first yield now, then on later frames; returns it as its handle.
		public static IEnumerator<float> RunCoroutine(IEnumerator<float> coroutine)
		{
			if (coroutine == null) return null;
			Routine r = new Routine { body = coroutine };
			Instance.routines.Add(r);
			Advance(r);
			return coroutine;
		}

		// Stops that coroutine (the same object RunCoroutine was given); false when it is not running.
		public static bool KillCoroutine(IEnumerator<float> coroutine)
		{
			if (instance == null) return false;
			foreach (Routine r in instance.routines)
			{
				if (r.body == coroutine && !r.done)
				{
					r.done = true;
					return true;
				}
			}
			return false;
		}

		public static float WaitForSeconds(float waitTime)
		{
			return Time.time + waitTime;
		}

		void Update()
		{
			foreach (Routine r in routines.ToArray())
			{
				if (!r.done && Time.time >= r.until) Advance(r);
			}
			routines.RemoveAll(r => r.done);
		}

		private static void Advance(Routine r)
		{
			try
			{
				if (r.body.MoveNext()) r.until = r.body.Current;
				else r.done = true;
			}
			catch (Exception e)
			{
				r.done = true;
				Debug.LogException(e);
			}
		}
	}
}
