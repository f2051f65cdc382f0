// Stand-in for Unity's camera, textures, materials, line renderer, animator, audio source and assets; nothing is drawn but the background colour.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageWriteSharp;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public bool orthographic;
		public float orthographicSize = 5;
		public RenderTexture targetTexture;
		public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0.02f);

		/// <summary>
		/// This stub takes the first enabled camera on an active object, while Unity picks the
		/// enabled camera tagged "MainCamera".
		/// </summary>
		public static Camera main => Engine.objects.Where(g => g.live).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

		int W => targetTexture != null ? targetTexture.width : Screen.width;
		int H => targetTexture != null ? targetTexture.height : Screen.height;
		public float aspect => (float)W / H;
		// Half the height of the view at depth z.
		float Half(float z) => orthographic ? orthographicSize : MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;

		// The point at depth z (along forward) seen at a screen point, in camera space.
		Vector3 Local(Vector3 s, float z) => new Vector3((2 * s.x / W - 1) * Half(z) * aspect, (2 * s.y / H - 1) * Half(z), z);

		public Ray ScreenPointToRay(Vector3 pos) => new Ray(transform.position, transform.rotation * Local(pos, 1));
		public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + transform.rotation * Local(position, position.z);

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3((l.x / (Half(l.z) * aspect) + 1) * W / 2, (l.y / Half(l.z) + 1) * H / 2, l.z);
		}

		internal void Render()
		{
			if (en && targetTexture != null)
				Array.Fill(targetTexture.px, backgroundColor);
		}
	}

	public class Texture : Object
	{
		internal Color[] px;
		public int width { get; private set; }
		public int height { get; private set; }

		internal Texture(int width, int height)
		{
			this.width = width;
			this.height = height;
			px = new Color[width * height];
		}
	}

	// Row 0 is the bottom row, as in Unity.
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : base(width, height) { }

		public void ReadPixels(Rect source, int destX, int destY)
		{
			var s = RenderTexture.active;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
				{
					int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
					if (sx < s.width && sy < s.height && dx < width && dy < height)
						px[dy * width + dx] = s.px[sy * s.width + sx];
				}
		}

		/// <summary>
		/// Empty here: pixels are read straight from px, whereas in Unity Apply uploads the changes
		/// to the GPU.
		/// </summary>
		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			var b = new byte[px.Length * 4];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					var c = px[(height - 1 - y) * width + x];
					int i = (y * width + x) * 4;
					b[i] = Byte(c.r);
					b[i + 1] = Byte(c.g);
					b[i + 2] = Byte(c.b);
					b[i + 3] = Byte(c.a);
				}
			var ms = new MemoryStream();
			new ImageWriter().WritePng(b, width, height, ColorComponents.RedGreenBlueAlpha, ms);
			return ms.ToArray();
		}

		static byte Byte(float v) => (byte)MathF.Round(Mathf.Clamp01(v) * 255);
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth) : base(width, height) { }
		public void Release() => Array.Clear(px);
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		/// <summary>
		/// The rect and pivot are ignored in this stub, so the sprite always covers the whole
		/// texture.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
	}

	public class TextAsset : Object
	{
		public string text { get; }
		public TextAsset(string text) { this.text = text; }
	}

	public class Material : Object
	{
		public Texture mainTexture;
		readonly Dictionary<string, Vector2> scale = new Dictionary<string, Vector2>(), offset = new Dictionary<string, Vector2>();

		public Material() { }
		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
			scale = new Dictionary<string, Vector2>(source.scale);
			offset = new Dictionary<string, Vector2>(source.offset);
		}

		public void SetTextureScale(string name, Vector2 value) => scale[name] = value;
		public Vector2 GetTextureScale(string name) => scale.TryGetValue(name, out var v) ? v : Vector2.one;
		public void SetTextureOffset(string name, Vector2 value) => offset[name] = value;
		public Vector2 GetTextureOffset(string name) => offset.TryGetValue(name, out var v) ? v : Vector2.zero;
	}

	public class LineRenderer : Component
	{
		public Material material = new Material();
		List<Vector3> points = new List<Vector3> { Vector3.zero, Vector3.forward };

		public int positionCount
		{
			get => points.Count;
			set
			{
				while (points.Count < value)
					points.Add(Vector3.zero);
				points.RemoveRange(value, points.Count - value);
			}
		}

		public void SetVertexCount(int count) => positionCount = count;
		public void SetPosition(int index, Vector3 position) => points[index] = position;
		public Vector3 GetPosition(int index) => points[index];

		internal override Component CloneRaw()
		{
			var c = (LineRenderer)base.CloneRaw();
			c.points = new List<Vector3>(points);
			c.material = new Material(material);
			return c;
		}
	}

	public struct AnimatorStateInfo
	{
		readonly string state;
		internal AnimatorStateInfo(string state) { this.state = state; }
		public bool IsName(string name) => state == name;
	}

	// No clips: each frame the state is the first bool parameter that is true, else "Idle".
	public class Animator : Behaviour
	{
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		Dictionary<string, int> ints = new Dictionary<string, int>();
		string state = "Idle";

		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
		public void SetInteger(string name, int value) => ints[name] = value;
		public int GetInteger(string name) => ints.TryGetValue(name, out var v) ? v : 0;
		/// <summary>
		/// The layer index is ignored; every layer reports the same state.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state);

		internal void Tick()
		{
			if (en)
				state = bools.FirstOrDefault(p => p.Value).Key ?? "Idle";
		}

		internal override Component CloneRaw()
		{
			var c = (Animator)base.CloneRaw();
			c.bools = new Dictionary<string, bool>(bools);
			c.ints = new Dictionary<string, int>(ints);
			return c;
		}
	}

	// No sound device: only the playing state is kept.
	public class AudioSource : Behaviour
	{
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop, since in this stub no clip ever ends by itself.
		/// </summary>
		public void Play() => isPlaying = en && gameObject.activeInHierarchy;
		public void Stop() => isPlaying = false;
	}
}
