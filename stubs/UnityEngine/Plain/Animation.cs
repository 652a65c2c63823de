// Stand-in for UnityEngine.Animation, AnimationState and AnimationClip (Unity 3.5/4.x legacy animation).
// Nothing moves: a state only keeps its time, which runs on Time.time while it plays; Once/Default stop at the clip's end.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
	}

	public sealed class AnimationState
	{
		readonly Animation m_animation;
		readonly string m_name;
		internal AnimationClip m_clip;
		internal bool m_playing;
		float m_time;
		float m_stamp;
		float m_speed = 1f;

		internal AnimationState(Animation p_animation, AnimationClip p_clip, string p_name)
		{
			m_animation = p_animation;
			m_clip = p_clip;
			m_name = p_name;
		}

		public AnimationClip clip { get { return m_clip; } }
		public string name { get { return m_name; } }
		public float length { get { return m_clip != null ? m_clip.length : 0f; } }
		public WrapMode wrapMode { get; set; }

		public float speed
		{
			get { return m_speed; }
			set { Sync(); m_speed = value; }
		}

		public float time
		{
			get { Sync(); return m_time; }
			set { Sync(); m_time = value; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		// brings m_time up to Time.time; a Once clip stops and rewinds at its end
		internal void Sync()
		{
			float l_now = Time.time;
			if (m_playing)
			{
				m_time += (l_now - m_stamp) * m_speed;
				WrapMode l_mode = wrapMode != WrapMode.Default ? wrapMode : m_animation.wrapMode;
				bool l_once = l_mode == WrapMode.Default || l_mode == WrapMode.Once;
				if (l_once && (m_speed >= 0f ? m_time >= length : m_time <= 0f))
				{
					m_playing = false;
					m_time = 0f;
				}
			}
			m_stamp = l_now;
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		// the clips and their names are what is serialized (and copied by Instantiate); the states are made from them
		AnimationClip[] m_animations = new AnimationClip[0];
		string[] m_animationNames = new string[0];
		[NonSerialized]
		List<AnimationState> m_states;

		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }

		List<AnimationState> States
		{
			get
			{
				if (m_states == null)
				{
					m_states = new List<AnimationState>();
					for (int i = 0; i < m_animations.Length; i++)
					{
						if (m_animations[i] != null)
						{
							string l_name = i < m_animationNames.Length ? m_animationNames[i] : m_animations[i].name;
							m_states.Add(new AnimationState(this, m_animations[i], l_name));
						}
					}
				}
				return m_states;
			}
		}

		public AnimationState this[string p_name]
		{
			get { return States.Find(s => s.name == p_name); }
		}

		public void AddClip(AnimationClip p_clip, string p_newName)
		{
			AnimationState l_state = this[p_newName];
			if (l_state != null)
			{
				l_state.m_clip = p_clip;
			}
			else
			{
				States.Add(new AnimationState(this, p_clip, p_newName));
			}
			m_animations = States.ConvertAll(s => s.clip).ToArray();
			m_animationNames = States.ConvertAll(s => s.name).ToArray();
		}

		public AnimationClip GetClip(string p_name)
		{
			AnimationState l_state = this[p_name];
			return l_state != null ? l_state.clip : null;
		}

		public int GetClipCount()
		{
			return States.Count;
		}

		// the default clip
		public bool Play()
		{
			if (clip == null)
			{
				return false;
			}
			if (this[clip.name] == null)
			{
				AddClip(clip, clip.name);
			}
			return Play(clip.name);
		}

		public bool Play(string p_animation)
		{
			return Play(p_animation, PlayMode.StopSameLayer);
		}

		// every state is on layer 0, so both modes stop the others; a state not playing starts from its current time
		public bool Play(string p_animation, PlayMode p_mode)
		{
			AnimationState l_state = this[p_animation];
			if (l_state == null)
			{
				return false;
			}
			foreach (AnimationState l_other in States)
			{
				if (l_other != l_state && l_other.m_playing)
				{
					l_other.m_playing = false;
					l_other.time = 0f;
				}
			}
			l_state.Sync();
			l_state.m_playing = true;
			return true;
		}

		public bool isPlaying
		{
			get { return States.Exists(s => IsPlaying(s)); }
		}

		public bool IsPlaying(string p_name)
		{
			AnimationState l_state = this[p_name];
			return l_state != null && IsPlaying(l_state);
		}

		static bool IsPlaying(AnimationState p_state)
		{
			p_state.Sync();
			return p_state.m_playing;
		}

		public void Rewind()
		{
			foreach (AnimationState l_state in States)
			{
				l_state.time = 0f;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return States.ToArray().GetEnumerator();
		}
	}
}
