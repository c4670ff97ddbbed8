/// <summary>
/// Machine identifiers with fixed ints from one to twenty-four, where None is zero and
/// INFO_PROMOTION takes minus one, so other int values name no member.
/// </summary>
public enum MachineType {
	INFO_PROMOTION			= -1,
	None					= 0,
	GoldArghh				= 1,
	VegasBaby				= 2,
	HowlingWolves			= 3,
	EnchantedFairies		= 4,
	OceanTreasures			= 5,
	GoldenMyth				= 6,
	Candy					= 7,
	Thrones					= 8,
	Bars					= 9,
	Carmen					= 10,
	CatsOfAfrica			= 11,
	Mozart					= 12,
	Leprechaun				= 13,
	Sirens					= 14,
	BonusBee				= 15,
	BuffaloNation			= 16,
	RoyalFlush				= 17,
	HitItBig				= 18,
	Kittens					= 19,
	Fever7s					= 20,
	RoyalReels				= 21,
	FireWolf				= 22,
	WhiteBuffalo			= 23,
	RedDragon				= 24
}
