// Part of the Unity engine stand-in (stubs/UnityEngine): assets and the components that show or
// play them. Nothing is drawn or heard here: renderers, audio and particles keep their settings;
// Animator keeps its parameters and triggers and plays the states of the controller a scene gives
// it, calling its clips' events; Texture2D holds real pixels (PNG in and out).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

	public class Texture : Object
	{
		public virtual int width { get; set; } = 2;
		public virtual int height { get; set; } = 2;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) { Resize(width, height); }
		internal Texture2D() : this(2, 2) { }
		void Resize(int w, int h) { base.width = w; base.height = h; pixels = new Color[w * h]; }
		public override int width { get => base.width; set { } }
		public override int height { get => base.height; set { } }

		/// <summary>
		/// Coordinates outside the texture are always clamped to its edge. Unity clamps or repeats
		/// them by the texture's wrap mode, and repeats by default.
		/// </summary>
		public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
		public Color[] GetPixels() => (Color[])pixels.Clone();
		public Color[] GetPixels(int x, int y, int w, int h)
		{
			var r = new Color[w * h];
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) r[j * w + i] = GetPixel(x + i, y + j);
			return r;
		}
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }

		/// <summary>Decodes an 8-bit, non-interlaced PNG (grey, RGB, grey+alpha or RGBA); rows go bottom-up as in Unity.</summary>
		public bool LoadImage(byte[] data)
		{
			try
			{
				// Only PNG is read here. JPG, which Unity's LoadImage also takes, gives false, as
				// do palette, 16-bit and interlaced PNG files.
				if (data == null || data.Length < 33 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
				int pos = 8, w = 0, h = 0, type = 0;
				var idat = new MemoryStream();
				while (pos + 8 <= data.Length)
				{
					int len = (data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3];
					string kind = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
					if (kind == "IHDR")
					{
						w = BigEndian(data, pos + 8); h = BigEndian(data, pos + 12);
						if (data[pos + 16] != 8 || data[pos + 20] != 0) return false;
						type = data[pos + 17];
					}
					else if (kind == "IDAT") idat.Write(data, pos + 8, len);
					else if (kind == "IEND") break;
					pos += 12 + len;
				}
				int channels = type == 0 ? 1 : type == 2 ? 3 : type == 4 ? 2 : type == 6 ? 4 : 0;
				if (channels == 0 || w <= 0 || h <= 0) return false;
				idat.Position = 0;
				var raw = new MemoryStream();
				using (var z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(raw);
				byte[] bytes = raw.ToArray();
				int stride = w * channels;
				byte[] prev = new byte[stride], cur = new byte[stride];
				Resize(w, h);
				for (int row = 0; row < h; row++)
				{
					int filter = bytes[row * (stride + 1)];
					Array.Copy(bytes, row * (stride + 1) + 1, cur, 0, stride);
					for (int i = 0; i < stride; i++)
					{
						int a = i >= channels ? cur[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
						int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
						int pred = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : 0;
						cur[i] = (byte)(cur[i] + pred);
					}
					for (int x = 0; x < w; x++)
					{
						int o = x * channels;
						float g = cur[o] / 255f;
						Color col = channels == 1 ? new Color(g, g, g, 1) : channels == 2 ? new Color(g, g, g, cur[o + 1] / 255f)
							: new Color(cur[o] / 255f, cur[o + 1] / 255f, cur[o + 2] / 255f, channels == 4 ? cur[o + 3] / 255f : 1);
						pixels[(h - 1 - row) * w + x] = col;
					}
					(prev, cur) = (cur, prev);
				}
				return true;
			}
			catch (Exception) { return false; }
		}
		static int BigEndian(byte[] d, int o) => (d[o] << 24) | (d[o + 1] << 16) | (d[o + 2] << 8) | d[o + 3];

		/// <summary>An RGBA PNG of the pixels.</summary>
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int row = height - 1; row >= 0; row--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[row * width + x];
					raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
				}
			}
			var packed = new MemoryStream();
			using (var z = new ZLibStream(packed, CompressionLevel.Fastest, true)) raw.WriteTo(z);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var ihdr = new byte[13];
			WriteBigEndian(ihdr, 0, width); WriteBigEndian(ihdr, 4, height);
			ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", packed.ToArray()); Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void WriteBigEndian(byte[] d, int o, int v) { d[o] = (byte)(v >> 24); d[o + 1] = (byte)(v >> 16); d[o + 2] = (byte)(v >> 8); d[o + 3] = (byte)v; }
		static void Chunk(Stream s, string kind, byte[] data)
		{
			var head = new byte[8];
			WriteBigEndian(head, 0, data.Length);
			System.Text.Encoding.ASCII.GetBytes(kind, 0, 4, head, 4);
			s.Write(head, 0, 8); s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in new ArraySegment<byte>(head, 4, 4)) crc = Crc(crc, b);
			foreach (byte b in data) crc = Crc(crc, b);
			var tail = new byte[4];
			WriteBigEndian(tail, 0, (int)~crc);
			s.Write(tail, 0, 4);
		}
		static uint Crc(uint crc, byte b)
		{
			crc ^= b;
			for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			return crc;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		internal Sprite() { texture = new Texture2D(2, 2); rect = new Rect(0, 0, 2, 2); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot };
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Material() { }
		public Material(Material source) { color = source.color; mainTexture = source.mainTexture; }
		/// <summary>
		/// Only _Color is kept and any other property is dropped, where Unity stores a colour under
		/// any name.
		/// </summary>
		public void SetColor(string name, Color value) { if (name == "_Color") color = value; }
	}

	public class Mesh : Object { }

	/// <summary>The game's bundled art is missing here: every load gives a blank placeholder.</summary>
	public static class Resources
	{
		/// <summary>
		/// Unity gives null when there is no asset at the path. Here a new object is always
		/// returned, so the game's null checks never fire.
		/// </summary>
		public static T Load<T>(string path) where T : Object { T blank = (T)Activator.CreateInstance(typeof(T), true); blank.name = path; return blank; }
		public static Object Load(string path) => Load<Object>(path);
	}

	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material mat;
		public Material material { get => mat ?? (mat = new Material()); set => mat = value; }
		/// <summary>
		/// Both properties give the same object. Unity's material makes a per-renderer copy of the
		/// shared one, but here a change made through material also changes sharedMaterial.
		/// </summary>
		public Material sharedMaterial { get => material; set => material = value; }
	}

	public class LineRenderer : Renderer
	{
		Vector3[] points = new Vector3[2];
		public float startWidth = 1, endWidth = 1, widthMultiplier = 1;
		public Color startColor = Color.white, endColor = Color.white;
		public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
		public void SetPosition(int index, Vector3 position) { if (index >= 0 && index < points.Length) points[index] = position; }
	}

	public class TrailRenderer : Renderer
	{
		public float time = 1;
		public bool autodestruct;
		public float startWidth = 1, endWidth;
		public void Clear() { }
	}

	public class ParticleSystem : Component
	{
		bool playing;
		float stopAt;
		public float duration = 1f;
		public bool isPlaying => playing && Time.time < stopAt;
		public void Play() => Play(true);
		/// <summary>
		/// Here Play always stops after duration, and Stop ends IsAlive at once. In Unity a looping
		/// system, which is the default, keeps playing, and particles already emitted live on after
		/// Stop.
		/// </summary>
		public void Play(bool withChildren) { playing = true; stopAt = Time.time + duration; }
		public void Stop() => Stop(true);
		public void Stop(bool withChildren) => playing = false;
		public void Pause() => playing = false;
		public bool IsAlive() => IsAlive(true);
		/// <summary>Particles live for the system's duration after Play.</summary>
		public bool IsAlive(bool withChildren) => isPlaying;
		public ParticleSystem() { playing = true; stopAt = float.PositiveInfinity; }
	}

	/// <summary>A clip's event: at time seconds into the clip, the method is called on every script of the animator's object.</summary>
	public class AnimationEvent
	{
		public float time;
		public string functionName = "";
		public string stringParameter = "";
		public int intParameter;
	}

	public class AnimationClip : Object
	{
		public float length = 1;
		public AnimationEvent[] events = new AnimationEvent[0];
		public void AddEvent(AnimationEvent e) { Array.Resize(ref events, events.Length + 1); events[events.Length - 1] = e; }
	}

	/// <summary>
	/// What a scene's animator controller holds, as far as the scripts can tell: states, each with
	/// its clip and the condition on the parameters that enters it (from any other state, or from
	/// the state named in from); at the end of its clip it goes back to the default state.
	/// </summary>
	public class RuntimeAnimatorController : Object
	{
		public sealed class State
		{
			public string name, from;
			public AnimationClip clip;
			public Func<Animator, bool> when;
		}
		public string defaultState = "";
		public readonly List<State> states = new List<State>();
		public void AddState(string name, AnimationClip clip, Func<Animator, bool> when, string from = null) =>
			states.Add(new State { name = name, clip = clip, when = when, from = from });
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		readonly HashSet<string> triggers = new HashSet<string>();
		public float speed = 1;
		public AnimatorUpdateMode updateMode;
		public RuntimeAnimatorController runtimeAnimatorController = new RuntimeAnimatorController();
		/// <summary>The last state asked for by Play or a trigger, for whoever looks.</summary>
		public string lastState = "";

		/// <summary>
		/// Triggers are only recorded and are cleared only by Rebind. Unity resets a trigger once a
		/// transition uses it.
		/// </summary>
		public void SetTrigger(string name) { triggers.Add(name); lastState = name; }
		public void SetBool(string name, bool value) => parameters[name] = value;
		public void SetInteger(string name, int value) => parameters[name] = value;
		public void SetFloat(string name, float value) => parameters[name] = value;
		public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
		public int GetInteger(string name) => parameters.TryGetValue(name, out object v) && v is int i ? i : 0;
		public float GetFloat(string name) => parameters.TryGetValue(name, out object v) && v is float f ? f : 0;
		public void Play(string stateName) { lastState = stateName; playNext = stateName; }
		public void Play(string stateName, int layer) => Play(stateName);
		/// <summary>
		/// The layer and normalized time are ignored: the state always starts from its beginning.
		/// </summary>
		public void Play(string stateName, int layer, float normalizedTime) => Play(stateName);
		public void StopPlayback() { }
		public void Rebind() { parameters.Clear(); triggers.Clear(); state = null; stateName = playNext = null; }

		RuntimeAnimatorController.State state;
		string stateName, playNext;
		float stateTime;

		/// <summary>The frame's animation update: a Play asked for, else the first state whose condition holds; then the clip's time and events.</summary>
		internal void Tick(float dt)
		{
			RuntimeAnimatorController ctrl = runtimeAnimatorController;
			if (ctrl == null) return;
			if (stateName == null) Enter(ctrl, ctrl.defaultState);
			if (playNext != null) { Enter(ctrl, playNext); playNext = null; }
			else
				foreach (RuntimeAnimatorController.State s in ctrl.states)
					if (s != state && (s.from == null || s.from == stateName) && s.when != null && s.when(this)) { Enter(ctrl, s.name); break; }
			AnimationClip clip = state?.clip;
			if (clip == null) return;
			float before = stateTime;
			stateTime += dt * speed;
			foreach (AnimationEvent e in clip.events)
				if (e.time >= before && e.time < stateTime)
					foreach (MonoBehaviour b in gameObject.GetComponents<MonoBehaviour>())
						EngineHost.CallByName(b, e.functionName, e.stringParameter != "" ? e.stringParameter : (object)e.intParameter, true);
			if (stateTime >= clip.length) Enter(ctrl, ctrl.defaultState);
		}

		void Enter(RuntimeAnimatorController ctrl, string name)
		{
			stateName = name;
			state = ctrl.states.Find(s => s.name == name);
			stateTime = 0;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool mute, loop;
		public float volume = 1, pitch = 1;
		bool playing;
		/// <summary>
		/// Muting makes isPlaying false, and a clip never ends by itself. In Unity a muted source
		/// still counts as playing, and a clip that does not loop stops at its end.
		/// </summary>
		public bool isPlaying => playing && !mute;
		public void Play() => playing = true;
		public void Stop() => playing = false;
		public void Pause() => playing = false;
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1;
		public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
	}

	public class Canvas : Behaviour
	{
	}

	/// <summary>No Java here: every call is printed and answers the default.</summary>
	public class AndroidJavaObject : IDisposable
	{
		readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; Console.WriteLine("[android] new " + className); }
		public void Call(string method, params object[] args) => Console.WriteLine("[android] " + className + "." + method + "(" + string.Join(", ", args) + ")");
		/// <summary>No other app is installed on the stand-in phone, so a package has no launch intent.</summary>
		public T Call<T>(string method, params object[] args) { Call(method, args); return method == "getLaunchIntentForPackage" ? default : Default<T>(className + "." + method); }
		public void CallStatic(string method, params object[] args) => Call(method, args);
		public T CallStatic<T>(string method, params object[] args) => Call<T>(method, args);
		public T Get<T>(string field) => Default<T>(className + "." + field);
		public T GetStatic<T>(string field) => Default<T>(className + "." + field);
		/// <summary>A Java object answer is another printing object, so chained calls go on printing.</summary>
		static T Default<T>(string name) => typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) ? (T)(object)new AndroidJavaObject(name) : typeof(T) == typeof(string) ? (T)(object)"" : default;
		public void Set<T>(string field, T value) { }
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
