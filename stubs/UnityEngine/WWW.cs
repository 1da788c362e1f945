// Stand-in for UnityEngine.WWW (Unity engine): a real HTTP GET/POST (System.Net.Http) or file:// read; an asset-bundle URL reads data/<last segment>.json.
//
// The request runs on a background task; isDone waits for it to finish, so a coroutine that yields the WWW resumes on the
// next frame with the answer and runs repeat exactly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// The constructor starts every request on a thread-pool task. Each result property goes
	/// through isDone, so a caller always sees the final bytes, error and headers, never partial
	/// ones.
	/// </summary>
	public class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = TimeSpan.FromSeconds(30) };

		readonly string m_Url;
		readonly Task m_Task;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
		AssetBundle m_AssetBundle;
		bool m_AssetBundleLoaded;

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Url = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				m_Task = Task.Run(() => ReadFile(url));
			else
				m_Task = Task.Run(() => Send(url, postData, headers));
		}

		WWW(string url, bool bundleOnly)
		{
			m_Url = url;
			m_Task = Task.CompletedTask;
		}

		// The bundle is data/<last URL segment>.json; nothing is downloaded or cached.
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			WWW www = new WWW(url, true);
			if (www.assetBundle == null)
				www.m_Error = "Cannot load the asset bundle " + AssetBundle.NameFromPath(url);
			return www;
		}

		void ReadFile(string url)
		{
			try
			{
				m_Bytes = File.ReadAllBytes(new Uri(url).LocalPath);
			}
			catch (Exception e)
			{
				m_Error = "Couldn't open file " + url + ": " + e.Message;
			}
		}

		async Task Send(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				string contentType = "application/x-www-form-urlencoded";
				if (headers != null)
				{
					foreach (KeyValuePair<string, string> h in headers)
					{
						if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
							contentType = h.Value;
						else
							request.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
				}
				using (HttpResponseMessage response = await s_Client.SendAsync(request).ConfigureAwait(false))
				{
					m_Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					// Unity gives the header names upper-cased, and the status line as "STATUS".
					Dictionary<string, string> received = new Dictionary<string, string>();
					received["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
						received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
						received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					m_ResponseHeaders = received;
					if (!response.IsSuccessStatusCode)
						m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_Error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		/// <summary>
		/// This getter blocks the calling thread and always gives true. Unity instead returns false
		/// at once while a download is still running.
		/// </summary>
		public bool isDone
		{
			get
			{
				try
				{
					m_Task.Wait();
				}
				catch (AggregateException)
				{
				}
				return true;
			}
		}

		public string error
		{
			get { return isDone ? m_Error : null; }
		}

		public byte[] bytes
		{
			get { return isDone ? m_Bytes : new byte[0]; }
		}

		public Dictionary<string, string> responseHeaders
		{
			get { return isDone ? m_ResponseHeaders : new Dictionary<string, string>(); }
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (!m_AssetBundleLoaded)
				{
					m_AssetBundleLoaded = true;
					m_AssetBundle = AssetBundle.LoadFromFile(m_Url);
				}
				return m_AssetBundle;
			}
		}

		/// <summary>
		/// The body is empty in this stub. In Unity, Dispose aborts a download in progress; here
		/// the task runs on to its end.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
