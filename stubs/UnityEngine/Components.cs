// Stand-in for Unity's built-in components: Camera, audio, animation with events, renderers and
// materials, particles, gizmos, and the camera's image effects. Nothing is drawn and nothing sounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;

		/// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.enabled && c.tag == "MainCamera") return c;
				return null;
			}
		}

		/// <summary>A perspective ray from the camera through a screen point.</summary>
		public Ray ScreenPointToRay(Vector3 point)
		{
			float tan = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			float x = (2 * point.x / Screen.width - 1) * tan * Screen.width / Screen.height;
			float y = (2 * point.y / Screen.height - 1) * tan;
			return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
		}
	}

	public class AudioClip : Object
	{
		public float length;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	/// <summary>Plays a clip for its length (for ever with loop); nothing is heard.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1, time;
		public bool mute, loop, playOnAwake = true;
		public bool isPlaying { get; private set; }
		float delay;

		public void Play() { PlayDelayed(0); }

		public void PlayDelayed(float delay)
		{
			this.delay = delay;
			time = 0;
			isPlaying = clip != null;
		}

		public void Stop() { isPlaying = false; time = 0; }

		public void PlayOneShot(AudioClip clip) { }

		internal void Advance(float deltaTime)
		{
			if (!isPlaying) return;
			if (delay > 0) { delay -= deltaTime; return; }
			time += deltaTime;
			if (time < clip.length) return;
			if (loop && clip.length > 0) time %= clip.length;
			else Stop();
		}
	}

	public class AnimationEvent
	{
		public string functionName;
		public float time;
	}

	public class AnimationClip : Object
	{
		internal List<AnimationEvent> events = new List<AnimationEvent>();
		public float length { get; private set; }

		public void AddEvent(AnimationEvent animationEvent)
		{
			events.Add(animationEvent);
			length = Math.Max(length, animationEvent.time);
		}
	}

	/// <summary>Moves nothing; a playing clip sends each event's function by SendMessage as its time passes.</summary>
	public class Animation : Behaviour
	{
		public AnimationClip clip;
		Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
		AnimationClip playing;
		float time;

		public void AddClip(AnimationClip clip, string newName) { clips[newName] = clip; }

		public bool Play() { return Play(clip); }

		public bool Play(string animation) { return Play(clips.TryGetValue(animation, out AnimationClip c) ? c : null); }

		bool Play(AnimationClip c)
		{
			if (c == null) return false;
			playing = c;
			time = -1;
			return true;
		}

		internal void Advance(float deltaTime)
		{
			if (playing == null) return;
			AnimationClip c = playing;
			float from = time, to = time < 0 ? 0 : time + deltaTime;
			time = to;
			if (to >= c.length) playing = null;
			foreach (AnimationEvent e in c.events.ToArray())
				if (e.time > from && e.time <= to) gameObject.SendMessage(e.functionName);
		}
	}

	public class Texture2D : Object
	{
		public Texture2D(int width, int height) { }
	}

	public class Material : Object
	{
		Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
		public Color color = Color.white;

		public void SetTexture(string name, Texture2D texture) { textures[name] = texture; }
		public Texture2D GetTexture(string name) { return textures.TryGetValue(name, out Texture2D t) ? t : null; }
	}

	public class Renderer : Component
	{
		Material own;
		public Material material { get { return own ?? (own = new Material()); } }
	}

	public class LineRenderer : Renderer
	{
		public void SetPosition(int index, Vector3 position) { }
	}

	public class ParticleSystem : Component
	{
		public bool isPaused { get; private set; }
		public void Play(bool withChildren) { isPaused = false; }
		public void Pause(bool withChildren) { isPaused = true; }
	}

	/// <summary>Nothing is drawn.</summary>
	public static class Gizmos
	{
		public static Color color;
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	/// <summary>Unity's blur image effect on a camera.</summary>
	public class BlurEffect : MonoBehaviour { }

	/// <summary>Unity's vortex image effect on a camera.</summary>
	public class VortexEffect : MonoBehaviour
	{
		public float angle;
		public Vector2 center = new Vector2(0.5f, 0.5f);
	}
}
