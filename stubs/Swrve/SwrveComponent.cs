// Stand-in for Swrve's SwrveComponent: the scene's analytics component; records and prints the events it is told.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SwrveComponent : MonoBehaviour
{
	public static SwrveComponent Instance { get; private set; }

	// Every event told to any SDK, in order, e.g. "NamedEvent button_pressed name=Play".
	public static readonly List<string> Events = new List<string>();

	public SwrveSDK SDK = new SwrveSDK();
	public SwrveConfig Config = new SwrveConfig();

	void Awake()
	{
		Instance = this;
	}

	public void Init(int appId, string apiKey)
	{
		Console.WriteLine("Swrve: Init app " + appId + ", version " + Config.AppVersion);
	}

	// What an in-app message's custom button does when pressed: hands its action text to the game's listener.
	public void PressCustomButton(string action)
	{
		SDK.GlobalCustomButtonListener.OnAction(action);
	}

	internal static void Record(string e)
	{
		Events.Add(e);
		Console.WriteLine("Swrve: " + e);
	}
}
