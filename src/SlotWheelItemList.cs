using System;
using System.Collections.Generic;

/// <summary>
/// The items of one slot bonus wheel, sorted by their place on the wheel.
/// </summary>
[Serializable]
public class SlotWheelItemList
{
	public WheelSubType wheelItemsType;
	public List<SlotWheelItem> wheelItems;
}
