// Stand-in for Unity's UnityEngine.Application and RuntimePlatform: platform setting, OpenURL, scene loading.
using System;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		LinuxPlayer = 13,
		Android = 11
	}

	public static class Application
	{
		public static RuntimePlatform platform
		{
			get { return Player.Platform; }
		}

		public static void OpenURL(string url)
		{
			// Only prints the url here; Unity opens it in the browser.
			Console.WriteLine("OpenURL: " + url);
		}

		public static void LoadLevel(int index)
		{
			Player.RequestLoad(index, null, null);
		}

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			Player.RequestLoad(0, levelName, op);
			return op;
		}
	}
}
