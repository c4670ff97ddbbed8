// Stand-in for Unity's UnityEngine.WWW: real HTTP on a background thread, hosts rewritten by Player.HostMap (loopback only).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		private static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false, AllowAutoRedirect = false });
		private volatile bool done;
		private bool disposed;
		private byte[] data = new byte[0];
		private string failure;
		private AssetBundle bundle;

		public string url { get; private set; }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Begin(postData, headers, null);
		}

		private WWW()
		{
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			WWW www = new WWW { url = url };
			byte[] cached = Caching.Load(url, version);
			if (cached != null)
			{
				www.data = cached;
				www.done = true;
			}
			else
				www.Begin(null, null, bytes => Caching.Store(url, version, bytes));
			return www;
		}

		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}

		public bool isDone
		{
			get { return done; }
		}

		public float progress
		{
			// Reports only 0 or 1; Unity's progress rises as the download proceeds.
			get { return done ? 1f : 0f; }
		}

		public string error
		{
			get { return Live().done ? failure : null; }
		}

		public byte[] bytes
		{
			get { return Live().done ? data : new byte[0]; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		public Texture2D texture
		{
			// Any non-empty response gives a blank 8 by 8 texture; Unity decodes the image and
			// takes its size.
			get { return bytes.Length == 0 ? null : new Texture2D(8, 8); }
		}

		public AssetBundle assetBundle
		{
			get
			{
				// Any successful download gives an empty bundle; the bytes are not parsed as Unity
				// does.
				if (Live().bundle == null && done && failure == null)
					bundle = new AssetBundle();
				return bundle;
			}
		}

		// As in Unity, a disposed WWW's results can no longer be read.
		public void Dispose()
		{
			disposed = true;
		}

		private WWW Live()
		{
			if (disposed)
				throw new ObjectDisposedException("WWW", "WWW class has already been disposed.");
			return this;
		}

		private void Begin(byte[] postData, Dictionary<string, string> headers, Action<byte[]> store)
		{
			Interlocked.Increment(ref Player.pendingRequests);
			Task.Run(async () =>
			{
				try
				{
					Uri target = Route(url);
					if (target.IsFile)
						data = File.ReadAllBytes(target.LocalPath);
					else
					{
						HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
						if (postData != null)
						{
							request.Content = new ByteArrayContent(postData);
							request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
						}
						foreach (KeyValuePair<string, string> h in headers ?? new Dictionary<string, string>())
							if (request.Content != null && h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
								request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
							else
								request.Headers.TryAddWithoutValidation(h.Key, h.Value);
						using (HttpResponseMessage response = await client.SendAsync(request))
						{
							data = await response.Content.ReadAsByteArrayAsync();
							if (!response.IsSuccessStatusCode)
								failure = (int)response.StatusCode + " " + response.ReasonPhrase;
						}
					}
					if (failure == null && store != null)
						store(data);
				}
				catch (Exception e)
				{
					failure = e.Message;
				}
				finally
				{
					done = true;
					Interlocked.Decrement(ref Player.pendingRequests);
				}
			});
		}

		private static Uri Route(string url)
		{
			Uri uri = new Uri(url);
			if (uri.IsFile)
				return uri;
			if (Player.HostMap.TryGetValue(uri.Host, out string mapped))
			{
				string[] hostPort = mapped.Split(':');
				return new UriBuilder(uri) { Scheme = "http", Host = hostPort[0], Port = int.Parse(hostPort[1]) }.Uri;
			}
			if (uri.IsLoopback)
				return uri;
			// A host that is neither mapped nor loopback fails the request through error, where
			// Unity would contact it.
			throw new InvalidOperationException("Cannot resolve destination host: " + uri.Host + " is not in Player.HostMap");
		}
	}
}
