/*
 * Parses the server's slot machine list into slots keyed by normalized name and a map from machine
 * type to name, tracks the cheapest locked slot, and parses promotions. initWithJSON fills both
 * maps and the cheapest-slot fields. The lookups and UnlockSlotMachine rely on those maps, and
 * unlocking the cheapest slot triggers a rescan for the next one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class SlotMachinesSettings {
	public Dictionary<string, SlotMachine> slotConfigurations;
	public Dictionary<MachineType, string> slotNamesByMachineType;
	public Promotions promotions;

	public MachineType cheaperLockedSlot;
	/// <summary>
	/// Stays float.MaxValue when a scan finds no locked slot, and cheaperLockedSlot is then
	/// MachineType.None.
	/// </summary>
	public float cheapestGoldAmountToUnlockASlot = float.MaxValue;

	public void initWithJSON(string jsonString) {
		Debug.Log("SlotMachinesSettings_initWithJSON:jsonString: "+jsonString);
		slotConfigurations = new Dictionary<string, SlotMachine> ();
		slotNamesByMachineType = new Dictionary<MachineType, string> ();
		JSONObject json = new JSONObject(jsonString, -2, false, false);
		
		JSONObject myData = json["Data"];

		JSONObject myArray = myData["SlotMachines"];
		if (myArray.type != JSONObject.Type.ARRAY) 
		{
			Debug.LogError ("wrong slotmachines type");	
		}
		else 
		{
			List<JSONObject> myList = myArray.list;

			float cheapestPriceToUnlockNextSlot = float.MaxValue;
			MachineType cheaperSlot = MachineType.None;

			foreach (JSONObject slotSetting in myList) {
				SlotMachine slot = new SlotMachine ();

				slot.initWithJSONObject (slotSetting);
				// Names are lower-cased with spaces removed before use as keys, so Royal Reels
				// becomes royalreels. A later slot with the same normalized name is skipped, and
				// the first one is kept.
				slot.slotName = slot.slotName.ToLower ().Replace (" ", string.Empty);
				if (slotConfigurations.ContainsKey (slot.slotName)) {
					Debug.LogWarning ("Received slot config twice: " + slot.slotName);
				} else {
					slotConfigurations.Add (slot.slotName, slot);
					Debug.Log ("Received slot config: " + slot.slotName + " locked: " + slot.isLocked);
					// A slot with a new name but an already used machine type makes this Add
					// throw.
					slotNamesByMachineType.Add (slot.machineType, slot.slotName);
					// The strict comparison keeps the first of several equally cheap locked slots.
					if(slot.isLocked && cheapestPriceToUnlockNextSlot>slot.goldPrice){
						cheapestPriceToUnlockNextSlot = slot.goldPrice;
						cheaperSlot = slot.machineType;
					}
				}
			}

			cheapestGoldAmountToUnlockASlot = cheapestPriceToUnlockNextSlot;
			cheaperLockedSlot = cheaperSlot;

			// When the shared controller already holds settings, its dictionary is replaced by
			// this freshly built one.
			if (SlotSelectionController.Instance.slotSettings != null){
				if (slotConfigurations != SlotSelectionController.Instance.slotSettings.slotConfigurations){
					Debug.LogWarning("User has changed at runtime, needs to update slotConfigurations");
					SlotSelectionController.Instance.slotSettings.slotConfigurations = slotConfigurations;
				}
			}
			
			if(cheaperLockedSlot!=MachineType.None)
				Debug.Log("the cheapest slot is "+cheaperLockedSlot+" - "+cheapestGoldAmountToUnlockASlot);
		}

		//PROMOTIONS
		JSONObject MyPromotions = myData["Promotions"];
		// Promotions are parsed even when SlotMachines is not an array.
		promotions = new Promotions(MyPromotions);
		Debug.Log ("Received promotions: " + promotions);
	}

	public SlotMachine SlotMachineForSlotName (string slotName) 
	{
		// A null map, a null name or an unknown name logs an error and returns null; names must
		// already be normalized.
		if ((slotConfigurations == null) || (slotName == null) || (!slotConfigurations.ContainsKey(slotName))) 
		{
			Debug.LogError("no slot for name "+slotName);
			return null;
		}

		return slotConfigurations [slotName];
	}

	public SlotMachine SlotMachineForMachineType(MachineType type) 
	{
		return SlotMachineForSlotName (GetSlotNameForMachineType (type));
	}

	public string GetSlotNameForMachineType (MachineType type) 
	{
		if ((slotNamesByMachineType.Count == 0) || (!slotNamesByMachineType.ContainsKey(type)))
		{
			Debug.LogError ("slotconfig not found for type:" +type);
			return null;
		}
		return slotNamesByMachineType[type];
	}

	public void UnlockSlotMachine(MachineType machineType){
		SlotMachine selectedSlot = SlotMachineForMachineType (machineType);
		// An unknown type is logged by the lookup, which returns null; nothing is unlocked.
		if (selectedSlot == null)
			return;
		selectedSlot.isLocked = false;
		// Stores the same object back under its name; the object was already updated in place.
		slotConfigurations[GetSlotNameForMachineType(machineType)]=selectedSlot;

		// Only unlocking the current cheapest slot needs a rescan.
		if (cheaperLockedSlot == machineType)
			UpdateCheapestSlot ();
	}

	/// <summary>
	/// Rescans all slots with the same strict comparison as initWithJSON; with none locked, it
	/// leaves float.MaxValue and MachineType.None.
	/// </summary>
	void UpdateCheapestSlot(){
		float cheapestPriceToUnlockNextSlot = float.MaxValue;
		MachineType cheaperSlot = MachineType.None;
		
		foreach (SlotMachine slot in slotConfigurations.Values) {
			if(slot.isLocked && cheapestPriceToUnlockNextSlot>slot.goldPrice){
				cheapestPriceToUnlockNextSlot = slot.goldPrice;
				cheaperSlot = slot.machineType;
			}
		}
		
		Debug.Log("[UpdateCheapestSlot]: the cheapest slot is "+cheaperSlot+" - "+cheapestPriceToUnlockNextSlot);
		cheapestGoldAmountToUnlockASlot = cheapestPriceToUnlockNextSlot;
		cheaperLockedSlot = cheaperSlot;
	}
}
