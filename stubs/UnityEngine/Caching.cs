// Stand-in for Unity's UnityEngine.Caching: downloaded bundles kept by url and version, in memory and in Player.DataFolder.
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Caching
	{
		private static readonly Dictionary<string, byte[]> bundles = new Dictionary<string, byte[]>();

		private static string Folder
		{
			get { return Path.Combine(Player.DataFolder, "Cache"); }
		}

		public static bool ready
		{
			// Fixed to true here; Unity reports whether its cache is ready.
			get { return true; }
		}

		private static string FileFor(string url, int version)
		{
			return Path.Combine(Folder, System.Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(version + " " + url))));
		}

		public static bool IsVersionCached(string url, int version)
		{
			return Load(url, version) != null;
		}

		internal static byte[] Load(string url, int version)
		{
			string file = FileFor(url, version);
			lock (bundles)
			{
				if (!bundles.TryGetValue(file, out byte[] data) && File.Exists(file))
					bundles[file] = data = File.ReadAllBytes(file);
				return data;
			}
		}

		internal static void Store(string url, int version, byte[] data)
		{
			string file = FileFor(url, version);
			lock (bundles)
			{
				bundles[file] = data;
				Directory.CreateDirectory(Folder);
				File.WriteAllBytes(file, data);
			}
		}

		public static bool CleanCache()
		{
			lock (bundles)
			{
				bundles.Clear();
				if (Directory.Exists(Folder))
					Directory.Delete(Folder, true);
			}
			// Always true here; Unity returns false when the cache is in use.
			return true;
		}

		internal static void Forget()
		{
			lock (bundles)
				bundles.Clear();
		}
	}
}
