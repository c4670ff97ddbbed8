// Stand-in for the Google Play expansion-file plugin's GooglePlayDownloader: answers from the folder ExpansionFolder names.
using System;
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	// The device's expansion-file folder; null (or a missing folder) means storage is unavailable.
	public static string ExpansionFolder;
	public static int ObbVersion = 1;
	public static string PackageName = "com.example.game";

	public static bool RunningOnAndroid()
	{
		return Application.platform == RuntimePlatform.Android;
	}

	public static string GetExpansionFilePath()
	{
		return ExpansionFolder != null && Directory.Exists(ExpansionFolder) ? ExpansionFolder : null;
	}

	public static string GetMainOBBPath(string expansionFilePath)
	{
		return ObbPath(expansionFilePath, "main");
	}

	public static string GetPatchOBBPath(string expansionFilePath)
	{
		return ObbPath(expansionFilePath, "patch");
	}

	private static string ObbPath(string folder, string kind)
	{
		string path = Path.Combine(folder, kind + "." + ObbVersion + "." + PackageName + ".obb");
		return File.Exists(path) ? path : null;
	}

	public static void FetchOBB()
	{
		Console.WriteLine("GooglePlayDownloader: FetchOBB, nothing to download here");
	}
}
