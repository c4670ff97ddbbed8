/*
 * Serializable data for a bonus game: type and subtype codes, a list of KingBonus entries, and a
 * wheel described by ID, type and item lists.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class BonusesData
{
    public int                   bonusGameSubType;
    public int                   bonusGameType;
    public List<KingBonus>       kingBonuses;
    public BonusWheelsData       bonusWheelsData;
}

[Serializable]
public class BonusWheelsData
{
    public string                      wheelID;
    public List<SlotWheelItemList>     wheelItemsLists;
    public SlotWheelType               wheelType;
}
