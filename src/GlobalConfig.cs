public static class GlobalConfig
{
	public static bool staging = false;
	
	public static string iOSVersion = "1.0.5";
	public static string androidVersion = "1.0.0.3";

	public static string itunesID = "YOUR_ITUNES_APP_ID";

	public static string androidPackage = "YOUR_ANDROID_PACKAGE";

	public static string GetVersion()
	{
#if UNITY_ANDROID
		return androidVersion;
#elif UNITY_IOS
		return iOSVersion;
#else
		return androidVersion;
#endif
	}
}
