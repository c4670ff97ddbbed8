// Stand-in for Unity's small engine statics: Screen, SleepTimeout, SystemInfo, Network, LayerMask, QualitySettings, GUI.
using System;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		public static string operatingSystem
		{
			get { return Player.Platform == RuntimePlatform.Android ? "Android OS 9 / API-28" : Environment.OSVersion.ToString(); }
		}

		public static string deviceModel
		{
			get { return Player.Platform == RuntimePlatform.Android ? "Stand-in Phone" : Environment.MachineName; }
		}

		public static string deviceName
		{
			get { return Environment.MachineName; }
		}
	}

	public enum ConnectionTesterStatus
	{
		Error = -2,
		Undetermined = -1,
		PublicIPIsConnectable = 2,
		LimitedNATPunchthroughPortRestricted = 5
	}

	public static class Network
	{
		// What the device's connection test answers: a device behind NAT, or one whose test is still running, answers otherwise.
		public static ConnectionTesterStatus Status = ConnectionTesterStatus.PublicIPIsConnectable;

		public static ConnectionTesterStatus TestConnection()
		{
			return Status;
		}
	}

	public static class LayerMask
	{
		public static int NameToLayer(string layerName)
		{
			// Only Unity's built-in layer names resolve here; a name a project adds gives -1.
			return Array.IndexOf(new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" }, layerName);
		}
	}

	public static class QualitySettings
	{
		public static string[] names
		{
			get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; }
		}
	}

	public static class GUI
	{
		public static void Label(Rect position, string text)
		{
		}

		public static bool Button(Rect position, string text)
		{
			// Never true here; Unity returns true on the frame the button is clicked.
			return false;
		}
	}
}
