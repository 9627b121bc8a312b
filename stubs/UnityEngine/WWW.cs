// Stand-in for the Unity engine: WWW (file:// read at once, other URLs fetched over HTTP) and AssetBundle.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW
	{
		static readonly HttpClient s_Http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		string m_Url, m_Error;
		byte[] m_Bytes;
		Task<byte[]> m_Fetch;
		AssetBundle m_Bundle;

		public WWW(string url)
		{
			m_Url = url;
			if (url.StartsWith("file://"))
			{
				string path = url.Substring(7);
				if (File.Exists(path))
					m_Bytes = File.ReadAllBytes(path);
				else
					m_Error = "Couldn't open file " + path;
			}
			else
			{
				// The GAME_NET_ADDRESS setting (a local address in runs and tests) replaces the host the code names.
				UriBuilder target = new UriBuilder(url);
				string net = Environment.GetEnvironmentVariable("GAME_NET_ADDRESS");
				if (!string.IsNullOrEmpty(net))
					target.Host = net;
				m_Fetch = s_Http.GetByteArrayAsync(target.Uri);
			}
		}

		public string url { get { return m_Url; } }

		public bool isDone
		{
			get
			{
				if (m_Fetch != null && m_Fetch.IsCompleted)
				{
					if (m_Fetch.IsCompletedSuccessfully)
						m_Bytes = m_Fetch.Result;
					else
						m_Error = m_Fetch.Exception != null ? m_Fetch.Exception.GetBaseException().Message : "Request timeout";
					m_Fetch = null;
				}
				return m_Fetch == null;
			}
		}

		public string error { get { return isDone ? m_Error : null; } }
		public byte[] bytes { get { return isDone && m_Bytes != null ? m_Bytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public AssetBundle assetBundle
		{
			get
			{
				if (m_Bundle == null && isDone && m_Bytes != null)
					m_Bundle = new AssetBundle();
				return m_Bundle;
			}
		}
	}

	// Its assets are blank ones named as asked.
	public sealed class AssetBundle : Object
	{
		public Object Load(string name) { return Load(name, typeof(Object)); }
		public Object Load(string name, Type type) { return Resources.Blank(name, type); }
		public void Unload(bool unloadAllLoadedObjects) { Destroy(this); }
	}
}
