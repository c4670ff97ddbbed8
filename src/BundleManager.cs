/*
 * Holds bundle settings for the slot machines: a version number, a flag for using the local
 * resource folder, a slot for a loaded game bundle, the default machine, and a map from machine
 * type to bundle download address. Init fills the map. Calling Init a second time would throw,
 * because Dictionary.Add rejects a key that is already present.
 */
using UnityEngine;
using System.Collections.Generic;

[Prefab]
public class BundleManager : IZSingleton<BundleManager> {

	int bundleVersion = 4;	// increasing this we can force users to update bundles (the old menu must be reset)

	public bool mustUseLocalResourceFolder;
	public AssetBundle requiredGameBundle;

	public MachineType defaultSlotMachine;
	/// <summary>
	/// A machine type with no entry has no address, and reading it with the indexer throws
	/// KeyNotFoundException.
	/// </summary>
	public Dictionary<MachineType, string> bundlesReferences;

	public override void Init () 
	{
		bundlesReferences = new Dictionary<MachineType, string>();

		// Every address points to an Android build of its bundle, and the folder segment differs
		// from machine to machine.
		bundlesReferences.Add( MachineType.Bars,
            "http://bundles.example/bundles/1000b/barsandsevens.android.unity3d" );

		bundlesReferences.Add( MachineType.BonusBee,
            "http://bundles.example/bundles/1000a/bonusbee.android.unity3d" );

		bundlesReferences.Add( MachineType.BuffaloNation,
            "http://bundles.example/bundles/1000a/buffalonation.android.unity3d" );

		bundlesReferences.Add( MachineType.Carmen,
            "http://bundles.example/bundles/1000a/carmen.android.unity3d" );

		bundlesReferences.Add( MachineType.CatsOfAfrica,
            "http://bundles.example/bundles/1000a/catsofafrica.android.unity3d" );

		bundlesReferences.Add( MachineType.Leprechaun,
            "http://bundles.example/bundles/1000a/leprechaun.android.unity3d" );

		bundlesReferences.Add( MachineType.Mozart,
            "http://bundles.example/bundles/1000a/mozart.android.unity3d" );

		bundlesReferences.Add( MachineType.Sirens,
            "http://bundles.example/bundles/1000a/songofsirens.android.unity3d" );

		bundlesReferences.Add(MachineType.Fever7s,
            "http://bundles.example/bundles/1000e/fever7s.android.unity3d" );

		bundlesReferences.Add( MachineType.HitItBig,
            "http://bundles.example/bundles/1000b/hititbig.android.unity3d" );

		bundlesReferences.Add( MachineType.RoyalReels,
            "http://bundles.example/bundles/1000e/royalreels.android.unity3d" );

		bundlesReferences.Add( MachineType.WhiteBuffalo,
            "http://bundles.example/bundles/1000a/whitebuffalo.android.unity3d" );

		bundlesReferences.Add( MachineType.RedDragon,
            "http://bundles.example/bundles/1002a/reddragon.android.unity3d" );
	}

	/// <summary>
	/// The field is private and not serialized, so the version can only be changed in code, not in
	/// the inspector.
	/// </summary>
	public int GetBundleVersion()
	{
		return bundleVersion;
	}

	public bool IsDefaultSlotMachine(MachineType slot)
	{
		// If defaultSlotMachine is never assigned, it holds the enum's default value, and that
		// machine type counts as the default.
		return slot == defaultSlotMachine;
	}
}
