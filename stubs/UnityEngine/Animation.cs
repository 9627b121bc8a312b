// Stand-in for the Unity engine: Animation, AnimationState, AnimationClip and their enums (blank clips of 1 s, timed on game time).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public enum AnimationBlendMode
	{
		Blend = 0,
		Additive = 1
	}

	public class AnimationClip : Object
	{
		/// <summary>
		/// Every clip lasts 1 second in this stub; in Unity, length comes from the clip's
		/// keyframes.
		/// </summary>
		float m_Length = 1f;

		public float length { get { return m_Length; } }
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		internal Animation m_Animation;
		internal AnimationClip m_Clip;
		internal bool m_Playing;
		// Time is m_Time at m_Since (game time) and runs on at speed while playing.
		double m_Since;
		float m_Time, m_Speed = 1f;

		public string name;
		public WrapMode wrapMode;
		public float weight = 1f;
		public int layer;
		public AnimationBlendMode blendMode;

		internal AnimationState(Animation animation, AnimationClip clip, string name)
		{
			m_Animation = animation;
			m_Clip = clip;
			this.name = name;
			wrapMode = clip.wrapMode;
		}

		internal AnimationState CopyFor(Animation animation)
		{
			AnimationState s = (AnimationState)MemberwiseClone();
			s.m_Animation = animation;
			return s;
		}

		public AnimationClip clip { get { return m_Clip; } }
		public float length { get { return m_Clip.length; } }

		internal WrapMode Wrap { get { return wrapMode == WrapMode.Default ? m_Animation.wrapMode : wrapMode; } }

		// A clip that plays once stops (and rewinds) when its length has passed.
		internal bool Playing
		{
			get
			{
				if (m_Playing && (Wrap == WrapMode.Once || Wrap == WrapMode.Default) && Elapsed() >= length)
				{
					m_Playing = false;
					m_Time = 0f;
				}
				return m_Playing;
			}
		}

		float Elapsed() { return m_Time + (float)(Time.s_Time - m_Since) * m_Speed; }

		public bool enabled
		{
			get { return Playing; }
			set { if (value != Playing) { m_Time = time; m_Since = Time.s_Time; m_Playing = value; } }
		}

		public float time
		{
			get { return Playing ? Elapsed() : m_Time; }
			set { m_Time = value; m_Since = Time.s_Time; }
		}

		public float normalizedTime
		{
			get { return time / length; }
			set { time = value * length; }
		}

		public float speed
		{
			get { return m_Speed; }
			set { time = time; m_Speed = value; }
		}

		/// <summary>
		/// Ignored in this stub; Unity limits the state to that transform's hierarchy.
		/// </summary>
		public void AddMixingTransform(Transform mix) { }

		public void AddMixingTransform(Transform mix, bool recursive) { }

		internal void Start()
		{
			if (!Playing)
				time = 0f;
			m_Playing = true;
		}

		internal void Stop()
		{
			m_Playing = false;
			m_Time = 0f;
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_States = new List<AnimationState>();
		Animation m_StatesOwner;
		WrapMode m_WrapMode;

		public AnimationClip clip;
		public bool playAutomatically = true;

		public WrapMode wrapMode
		{
			get { return m_WrapMode; }
			set { m_WrapMode = value; foreach (AnimationState s in States()) s.wrapMode = value; }
		}

		// A clone made by Instantiate gets states of its own.
		List<AnimationState> States()
		{
			if (!ReferenceEquals(m_StatesOwner, this))
			{
				m_States = m_States.ConvertAll(s => s.CopyFor(this));
				m_StatesOwner = this;
			}
			return m_States;
		}

		AnimationState Find(string name)
		{
			foreach (AnimationState s in States())
				if (s.name == name)
					return s;
			return null;
		}

		// Missing art: any clip name answers with a blank clip.
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s = Find(name);
				if (s == null)
					s = AddState(new AnimationClip { name = name }, name);
				return s;
			}
		}

		AnimationState AddState(AnimationClip clip, string name)
		{
			AnimationState s = new AnimationState(this, clip, name);
			States().Add(s);
			return s;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState old = Find(newName);
			if (old != null)
				States().Remove(old);
			AddState(clip, newName);
		}

		public AnimationClip GetClip(string name) { return this[name].clip; }

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in States())
					if (s.Playing)
						return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = Find(name);
			return s != null && s.Playing;
		}

		public bool Play() { return Play(PlayMode.StopSameLayer); }

		public bool Play(PlayMode mode)
		{
			if (clip == null)
				return false;
			if (Find(clip.name) == null)
				AddState(clip, clip.name);
			return Play(clip.name, mode);
		}

		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

		/// <summary>
		/// An unknown name still plays here and returns true; Unity returns false.
		/// </summary>
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = this[animation];
			foreach (AnimationState s in States())
				if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer))
					s.Stop();
			state.Start();
			return true;
		}

		// No blending here: the faded-in state plays and the others of its layer stop.
		public void CrossFade(string animation) { Play(animation, PlayMode.StopSameLayer); }

		public void CrossFade(string animation, float fadeLength) { Play(animation, PlayMode.StopSameLayer); }

		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }

		public void Blend(string animation) { Blend(animation, 1f, 0.3f); }

		public void Blend(string animation, float targetWeight) { Blend(animation, targetWeight, 0.3f); }

		/// <summary>
		/// The weight changes at once and fadeLength is ignored; Unity fades the weight over
		/// fadeLength.
		/// </summary>
		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState s = this[animation];
			s.weight = targetWeight;
			s.Start();
		}

		public void Stop()
		{
			foreach (AnimationState s in States())
				s.Stop();
		}

		public void Stop(string name)
		{
			AnimationState s = Find(name);
			if (s != null)
				s.Stop();
		}

		public void Rewind()
		{
			foreach (AnimationState s in States())
				s.time = 0f;
		}

		public void Rewind(string name) { this[name].time = 0f; }

		/// <summary>
		/// Does nothing in this stub; Unity applies the current animation state to the object.
		/// </summary>
		public void Sample() { }

		public IEnumerator GetEnumerator() { return States().ToArray().GetEnumerator(); }
	}
}
