using UnityEngine;
using System.Collections;
using ICSharpCode.SharpZipLib.Zip;
using System;

public class ObbDownloader : MonoBehaviour {
	
	[SerializeField]
	private bool debugMode;
	
	/// <summary>
	/// Cache version passed with the URI, so an entry already cached under this URI and version is
	/// reused instead of reloaded.
	/// </summary>
	private int version = 0;
	private string expPath;
	/// <summary>
	/// Accumulated log lines, drawn as one label in debug mode.
	/// </summary>
	private string logtxt;
    /// <summary>
    /// Makes the logging and first LoadLevel start in OnGUI happen once, on the first pass that
    /// finds the expansion folder.
    /// </summary>
    private bool alreadyLogged;
    /// <summary>
    /// Set by the first LoadLevel that passes the path wait, so a later LoadLevel (from the button)
    /// starts no second load.
    /// </summary>
    private bool downloadStarted;

    private WWW www = null;

    public static Action onStartLoading;
    public static Action onLoadSuccessful;
    public static Action<string> onLoadFailed;
    public static Action<string> onError;
    public static Action<float> onChangeProgress;
    private float _progress;
    public float progress { get { return _progress; } }
	
	// =========================================================================
    // Functions
    // =========================================================================
	
	void log(string t)
	{
		logtxt += t + "\n";
		print ("MYLOG "+t);
	}
	
    string mainPath;
    string patchPath;
	
	void Start()
	{
		// Decided once; OnGUI does nothing but the debug label when this is false.
		if (GooglePlayDownloader.RunningOnAndroid())
			runningOnAndroid = true;
		else
		{
			runningOnAndroid = false;
		}
	}
	
	bool runningOnAndroid;

	void OnGUI()
	{
		if (!runningOnAndroid)
		{
			// GUI calls work only inside OnGUI.
			if (debugMode)
				GUI.Label (new Rect(10, 10, Screen.width - 10, 20), "Use GooglePlayDownloader only on Android device!");
			return;
		}
		
		// www is assigned in the same coroutine step that sets downloadStarted, so it is
		// non-null here.
		if (downloadStarted)
			_progress = www.progress;
		
		// Queried on every GUI pass, so a file that appears after FetchOBB is picked up and
		// LoadLevel's wait loop can end.
		expPath = GooglePlayDownloader.GetExpansionFilePath();
		
		if (expPath == null)
		{
			if (debugMode)
				GUI.Label (new Rect(10, 10, Screen.width - 10, 20), "External storage is not available!");
			// Raised again on every GUI pass while the folder stays unavailable.
			if (onError != null)
				onError("External storage is not available!");
		}
		else
		{
			mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
			patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);
			
			if (!alreadyLogged)
			{
				alreadyLogged = true;
				log("expPath = " + expPath);
				log("Main = " + mainPath);
				if (mainPath != null)
					log("Main = " + mainPath.Substring(expPath.Length));
			
				if (mainPath != null) 
					StartCoroutine(LoadLevel());
			}
        	if (debugMode) 
            	GUI.Label(new Rect(10, 10, Screen.width - 10, Screen.height- 10), logtxt);
			
			if (mainPath == null)
			{
				// Raised on every GUI pass until the file is found.
				if (onError != null)
					onError("mainPath == null");
				if (debugMode)
				{
					GUI.Label (new Rect(Screen.width- 600, Screen.height- 230, 430, 60), "The game needs to download 200MB of game content. It's recommanded to use WIFI connexion.");
					if (GUI.Button(new Rect(Screen.width- 500, Screen.height- 170, 250, 60), "Start Download !"))
					{
						// LoadLevel waits until OnGUI sees the fetched file.
						GooglePlayDownloader.FetchOBB();
						StartCoroutine(LoadLevel());
					}
				}
			}
		}
	}

    private IEnumerator LoadLevel()
    {
        // A load started before the expansion file is there waits until OnGUI finds it.
        while (mainPath == null)
            yield return null;

        if (!downloadStarted)
        {
            downloadStarted = true;

            var uri = "file://" + mainPath;

            log("downloading " + uri);

            // onStartLoading fires only when the file is not yet cached, so a cached load shows no
            // loading window.
            if (!Caching.IsVersionCached(uri, version)
            && onStartLoading != null)
                onStartLoading();

            www = WWW.LoadFromCacheOrDownload(uri, version);

            yield return www;

            // A non-null error after completion means the load failed.
            if (www.error != null)
            {
                log("www error " + www.error);
                if (onLoadFailed != null)
                    onLoadFailed(www.error);
            }
            else
            {
                log("Done");
                if (onLoadSuccessful != null)
                    onLoadSuccessful();
            }
        }
    }
}
