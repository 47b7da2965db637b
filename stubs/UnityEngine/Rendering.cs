// Stand-in for the Unity engine's camera, 2D rendering, particles, animation, lights and audio:
// no pixels are drawn and no sound is heard, but every value the scripts set or read is kept,
// bounds follow sprite sizes and scales, clips run for their length and animation events fire.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public float aspect { get { return Screen.width / (float)Screen.height; } }

		/// <summary>The enabled camera tagged MainCamera.</summary>
		public static Camera main { get { return allCameras.FirstOrDefault(c => c.tag == "MainCamera"); } }

		public static Camera[] allCameras { get { return Engine.FindAll<Camera>().Where(c => c.isActiveAndEnabled).ToArray(); } }

		public static int allCamerasCount { get { return allCameras.Length; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x / Screen.width * 2f - 1f) * orthographicSize * aspect,
				c.y + (p.y / Screen.height * 2f - 1f) * orthographicSize, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(((p.x - c.x) / (orthographicSize * aspect) + 1f) * 0.5f * Screen.width,
				((p.y - c.y) / orthographicSize + 1f) * 0.5f * Screen.height, p.z - c.z);
		}
	}

	/// <summary>A blank sprite: only its pixel size and pixels per unit.</summary>
	public class Sprite : Object
	{
		public Rect rect { get; private set; }
		public float pixelsPerUnit { get; private set; }

		public static Sprite Create(string name, float width, float height, float pixelsPerUnit = 100f)
		{
			return new Sprite { name = name, rect = new Rect(0, 0, width, height), pixelsPerUnit = pixelsPerUnit };
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder;

		/// <summary>World bounds; a renderer with no size has zero extent at its position.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		/// <summary>Sprite size in units times the lossy scale, centred on the position.</summary>
		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return base.bounds;
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(
					Math.Abs(sprite.rect.width / sprite.pixelsPerUnit * s.x),
					Math.Abs(sprite.rect.height / sprite.pixelsPerUnit * s.y), 0));
			}
		}
	}

	public class ParticleSystemRenderer : Renderer { }

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		/// <summary>Its GameObject gets a renderer, as in Unity.</summary>
		internal override void OnAdded()
		{
			if (gameObject.GetComponent<Renderer>() == null) gameObject.AddComponent<ParticleSystemRenderer>();
		}

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public class AnimationClip : Object
	{
		public float length = 1f;
		public List<AnimationEvent> events = new List<AnimationEvent>();
	}

	/// <summary>Plays one looping clip while enabled, calling its events' functions on the GameObject.</summary>
	public class Animator : Behaviour
	{
		public float speed = 1f;
		public AnimationClip clip;
		public string lastTrigger { get; private set; }
		float clipTime;

		public void SetTrigger(string name) { lastTrigger = name; }

		void Update()
		{
			if (clip == null || clip.length <= 0) return;
			float from = clipTime;
			clipTime += Time.deltaTime * speed;
			while (true)
			{
				float to = Math.Min(clipTime, clip.length);
				foreach (AnimationEvent e in clip.events)
					if (e.time > from && e.time <= to || from == 0 && e.time == 0 && to > 0)
						gameObject.SendMessage(e.functionName);
				if (clipTime < clip.length) break;
				clipTime -= clip.length;
				from = 0;
				if (clipTime == 0) break;
			}
		}
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
		public Color color = Color.white;
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = lengthSamples / (float)frequency };
		}
	}

	/// <summary>Plays in real time (not scaled) until its clip's length has run out, unless it loops; stops when disabled.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public float time;
		bool playing, paused;

		/// <summary>The last clip PlayClipAtPoint was asked to play.</summary>
		public static AudioClip LastClipAtPoint { get; private set; }

		internal static void ResetStandIn() { LastClipAtPoint = null; }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
		{
			LastClipAtPoint = clip;
		}

		public bool isPlaying { get { return playing && !paused; } }

		/// <summary>A disabled or inactive source does not play; a paused one resumes.</summary>
		public void Play()
		{
			if (!isActiveAndEnabled) return;
			if (!paused) time = 0;
			playing = clip != null;
			paused = false;
		}

		void OnDisable() { Stop(); }

		public void Pause() { if (playing) paused = true; }

		public void Stop()
		{
			playing = paused = false;
			time = 0;
		}

		void Update()
		{
			if (!isPlaying) return;
			time += Time.unscaledDeltaTime;
			if (time < clip.length) return;
			if (loop && clip.length > 0) time %= clip.length;
			else Stop();
		}
	}
}
