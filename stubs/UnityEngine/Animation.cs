// Stand-in for UnityEngine's animation, audio and particle components (Unity is not available
// here): inert; they keep the values set on them and play nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
		string m_State = "";

		public void SetTrigger(string name) { m_Parameters[name] = true; }
		public void ResetTrigger(string name) { m_Parameters.Remove(name); }
		public void SetBool(string name, bool value) { m_Parameters[name] = value; }
		public void Play(string stateName, int layer, float normalizedTime) { m_State = stateName; }
		public void Stop() { }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(m_State); }
	}

	public struct AnimatorStateInfo
	{
		readonly string m_Name;

		internal AnimatorStateInfo(string name) { m_Name = name; }

		public bool IsName(string name) { return m_Name == name; }
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				if (!m_States.TryGetValue(name, out AnimationState s)) m_States[name] = s = new AnimationState { name = name };
				return s;
			}
		}

		/// <summary>
		/// Any name gets a new state with time 0 and Play always returns true, while Unity's
		/// indexer gives null and Play returns false for a name it has no clip for.
		/// </summary>
		public bool Play(string animation) { this[animation].time = 0f; return true; }
		public void Blend(string animation, float targetWeight, float fadeLength) { }
	}

	public class AnimationState
	{
		public string name { get; set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
	}

	public class AnimationCurve
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool mute { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public bool isPlaying { get; private set; }

		/// <summary>
		/// isPlaying stays true until Stop, even for a clip that is not looping, while Unity clears
		/// it when such a clip ends.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class ParticleSystem : Component
	{
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
}
