// Stand-in for the Unity engine (UnityEngine.dll): WWW and WWWForm over real HTTP (HttpClient), and file:// reads.
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly StringBuilder m_Data = new StringBuilder();
		readonly Hashtable m_Headers = new Hashtable { { "Content-Type", "application/x-www-form-urlencoded" } };

		public void AddField(string fieldName, string value)
		{
			if (m_Data.Length > 0) m_Data.Append('&');
			m_Data.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
		}


		public byte[] data { get { return Encoding.UTF8.GetBytes(m_Data.ToString()); } }
		public Hashtable headers { get { return (Hashtable)m_Headers.Clone(); } }
	}

	public sealed class WWW
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		volatile bool m_Done;
		byte[] m_Bytes = new byte[0];
		string m_Error;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			this.url = url;
			if (url.StartsWith("file://")) { ReadFile(url.Substring(7)); return; }
			HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) req.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (DictionaryEntry h in headers)
				{
					string key = h.Key.ToString(), value = h.Value?.ToString() ?? "";
					if (key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) { if (req.Content != null) req.Content.Headers.TryAddWithoutValidation(key, value); }
					else req.Headers.TryAddWithoutValidation(key, value);
				}
			Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage res = await s_Client.SendAsync(req))
					{
						m_Bytes = await res.Content.ReadAsByteArrayAsync();
						if (!res.IsSuccessStatusCode) m_Error = (int)res.StatusCode + " " + res.ReasonPhrase;
					}
				}
				catch (Exception e) { m_Error = e.InnerException?.Message ?? e.Message; }
				finally { m_Done = true; }
			});
		}

		void ReadFile(string path)
		{
			if (File.Exists(path)) m_Bytes = File.ReadAllBytes(path);
			else m_Error = "Couldn't open file " + path;
			m_Done = true;
		}

		// Downloads like new WWW(url); the engine's bundle cache is not kept.
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public string url { get; private set; }
		public bool isDone { get { return m_Done; } }
		public float progress { get { return m_Done ? 1f : 0f; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		// a PNG's size from its header (the pixels are art, blank here); anything else is a 2x2 texture
		public Texture2D texture
		{
			get
			{
				byte[] b = bytes;
				bool png = b.Length >= 24 && b[0] == 137 && b[1] == 80 && b[2] == 78 && b[3] == 71;
				return png ? new Texture2D(b[18] << 8 | b[19], b[22] << 8 | b[23]) : new Texture2D(2, 2);
			}
		}
		// A bundle's content is engine data the project does not have: a bundle file that holds text (a version record,
		// a table) has it as its main asset, any other gives a placeholder.
		public AssetBundle assetBundle
		{
			get
			{
				string name = Path.GetFileNameWithoutExtension(url);
				Object main = bytes.Length > 0 && Array.IndexOf(bytes, (byte)0) < 0 ? new TextAsset(bytes) { name = name } : new GameObject(name, true) { m_Placeholder = true };
				return new AssetBundle { mainAsset = main };
			}
		}
	}
}
