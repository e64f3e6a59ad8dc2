// Stand-in for the Unity engine (UnityEngine.dll): asset types. Text assets hold real file content; textures,
// materials, shaders, clips and bundles are blank, as the project has no art.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		public TextAsset() : this(new byte[0]) { }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); } }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return System.Activator.CreateInstance<T>(); }
	}


	// A mesh's skinning data; no vertices, as nothing is drawn. Combining without merging keeps a sub-mesh per instance.
	public sealed class Mesh : Object
	{
		public int subMeshCount { get; set; } = 1;
		public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
		public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
		/// <summary>
		/// Only the sub-mesh count changes here; Unity also builds the combined geometry.
		/// </summary>
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices) { subMeshCount = mergeSubMeshes ? 1 : combine.Length; }
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public struct BoneWeight
	{
		public int boneIndex0 { get; set; }
		public int boneIndex1 { get; set; }
		public int boneIndex2 { get; set; }
		public int boneIndex3 { get; set; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		Color[] m_Pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			m_Pixels = new Color[width * height];
		}

		public Color GetPixel(int x, int y) { return m_Pixels[Index(x, y)]; }
		public void SetPixel(int x, int y, Color color) { m_Pixels[Index(x, y)] = color; }
		int Index(int x, int y) { return Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1); }
		public void Apply() { }

		// Uncompressed PNG (stored deflate blocks) of the pixels.
		public byte[] EncodeToPNG()
		{
			List<byte> raw = new List<byte>();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.Add(0);
				for (int x = 0; x < width; x++)
				{
					Color c = GetPixel(x, y);
					raw.Add(ToByte(c.r)); raw.Add(ToByte(c.g)); raw.Add(ToByte(c.b)); raw.Add(ToByte(c.a));
				}
			}
			List<byte> png = new List<byte> { 137, 80, 78, 71, 13, 10, 26, 10 };
			List<byte> ihdr = new List<byte>();
			AddInt(ihdr, width); AddInt(ihdr, height);
			ihdr.AddRange(new byte[] { 8, 6, 0, 0, 0 });
			Chunk(png, "IHDR", ihdr.ToArray());
			using (var ms = new System.IO.MemoryStream())
			{
				using (var z = new System.IO.Compression.ZLibStream(ms, System.IO.Compression.CompressionLevel.NoCompression, true))
					z.Write(raw.ToArray(), 0, raw.Count);
				Chunk(png, "IDAT", ms.ToArray());
			}
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte ToByte(float f) { return (byte)Mathf.Clamp(Mathf.RoundToInt(f * 255f), 0, 255); }

		static void AddInt(List<byte> b, int v) { b.Add((byte)(v >> 24)); b.Add((byte)(v >> 16)); b.Add((byte)(v >> 8)); b.Add((byte)v); }

		static void Chunk(List<byte> png, string type, byte[] data)
		{
			AddInt(png, data.Length);
			List<byte> body = new List<byte>(Encoding.ASCII.GetBytes(type));
			body.AddRange(data);
			png.AddRange(body);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			AddInt(png, (int)(crc ^ 0xFFFFFFFF));
		}
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Color> s_GlobalColors = new Dictionary<string, Color>();
		/// <summary>
		/// Any name gives a shader here, unlike Unity, which returns null for a shader it cannot
		/// find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static void SetGlobalColor(string propertyName, Color color) { s_GlobalColors[propertyName] = color; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		public Material(Shader shader) { this.shader = shader; }
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
		/// <summary>
		/// Ignored here; Unity stores the offset for the property.
		/// </summary>
		public void SetTextureOffset(string propertyName, Vector2 offset) { }
		public Texture GetTexture(string propertyName) { return m_Textures.TryGetValue(propertyName, out Texture t) ? t : null; }
	}

	// A sound file of Resources: blank, with no samples, so its length is 0.
	public sealed class AudioClip : Object { internal float m_Length; }

	// Plays a clip with no audio device: a clip ends by itself once its length has played (a blank clip on the next
	// frame); a looped one plays until it is stopped.
	public sealed class AudioSource : Behaviour
	{
		bool m_Playing;
		float m_Start;
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public bool isPlaying { get { return m_Playing && clip != null && (loop || Time.realtimeSinceStartup <= m_Start + clip.m_Length); } }
		public void Play() { m_Playing = true; m_Start = Time.realtimeSinceStartup; }
		public void Stop() { m_Playing = false; }
	}

	// A downloaded asset bundle: its content is engine data the project does not have, so the main asset is a placeholder.
	public sealed class AssetBundle : Object
	{
		public Object mainAsset { get; internal set; }
		/// <summary>
		/// Does nothing here; Unity frees the bundle's data.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { }
	}
}
