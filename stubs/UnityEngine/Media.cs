// Stand-in for Unity's animation, sound, particle, light, camera and material classes. No art
// ships, so every clip is a blank one of 1 s; nothing is drawn and no sound is made.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationState
	{
		public float speed = 1;
		public float time;
		internal bool playing;

		public void AddMixingTransform(Transform mix)
		{
		}
	}

	public class Animation : Behaviour
	{
		private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		/// <summary>
		/// A name with no state gets a new one here, so this never returns null; Unity gives null
		/// for a clip the component does not have.
		/// </summary>
		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if(!states.TryGetValue(name, out state))
				{
					states[name] = state = new AnimationState();
				}
				return state;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach(AnimationState state in states.Values)
				{
					if(state.playing && state.time < 1)
					{
						return true;
					}
				}
				return false;
			}
		}

		public void Play(string name)
		{
			Stop();
			this[name].time = 0;
			this[name].playing = true;
		}

		public void CrossFade(string name)
		{
			CrossFade(name, 0.3f);
		}

		// A clip already playing keeps its time.
		public void CrossFade(string name, float fadeLength)
		{
			// fadeLength is ignored and the switch happens at once, where Unity fades the other
			// states' weights out over that time.
			AnimationState state = this[name];
			bool keep = state.playing && state.time < 1;
			Stop();
			if(!keep)
			{
				state.time = 0;
			}
			state.playing = true;
		}

		/// <summary>
		/// targetWeight and fadeLength are ignored; Unity moves this state's weight toward
		/// targetWeight over fadeLength.
		/// </summary>
		public void Blend(string name, float targetWeight = 1, float fadeLength = 0.3f)
		{
			AnimationState state = this[name];
			if(!state.playing || state.time >= 1)
			{
				state.time = 0;
				state.playing = true;
			}
		}

		public void Stop()
		{
			foreach(AnimationState state in states.Values)
			{
				state.playing = false;
			}
		}

		internal override void Tick()
		{
			foreach(AnimationState state in states.Values)
			{
				if(state.playing)
				{
					state.time += Time.deltaTime * state.speed;
					state.playing = state.time < 1;
				}
			}
		}
	}

	public class AudioClip : Object
	{
		public float length = 1;

		public AudioClip(string name)
		{
			this.name = name;
		}
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		private float playingUntil = -1;

		public bool isPlaying
		{
			get { return Time.time < playingUntil; }
		}

		public void Play()
		{
			if(clip != null)
			{
				playingUntil = Time.time + clip.length;
			}
		}

		public void Stop()
		{
			playingUntil = -1;
		}

		public void PlayOneShot(AudioClip oneShot)
		{
			if(oneShot != null)
			{
				playingUntil = System.Math.Max(playingUntil, Time.time + oneShot.length);
			}
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
		}

		internal override void CopyTo(Component copy, Dictionary<Object, Object> map)
		{
			base.CopyTo(copy, map);
			((AudioSource)copy).clip = clip;
		}
	}

	// One that does not loop stops by itself 1 s after Play.
	public class ParticleSystem : Component
	{
		public bool loop = true;
		private bool playing;
		private float playedAt;

		public bool isPlaying
		{
			get { return playing && (loop || Time.time < playedAt + 1); }
		}

		public void Play()
		{
			playing = true;
			playedAt = Time.time;
		}

		public void Stop()
		{
			playing = false;
		}

		internal override void CopyTo(Component copy, Dictionary<Object, Object> map)
		{
			((ParticleSystem)copy).loop = loop;
		}
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1;
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor;

		public static Camera main
		{
			get
			{
				foreach(GameObject go in Engine.objects)
				{
					Camera camera = go.GetComponent<Camera>();
					if(camera != null && go.tag == "MainCamera" && camera.isActiveAndEnabled)
					{
						return camera;
					}
				}
				return null;
			}
		}
	}

	public class Texture : Object
	{
		public Texture(string name)
		{
			this.name = name;
		}
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
	}

	public class Renderer : Component
	{
		public Material material;

		internal override void CopyTo(Component copy, Dictionary<Object, Object> map)
		{
			((Renderer)copy).material = material;
		}
	}

	public static class RenderSettings
	{
		public static Color ambientLight;
		public static Color fogColor;
	}
}
