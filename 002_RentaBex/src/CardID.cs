/// <summary>
/// Card ids; each name is also the card's prefab name under Resources/Cards/ (Card.PathForID).
/// Ranges (Card.FolderForID, CardIDEx): 0-499 troops, hero troop = basic + 500; 1000-1499 items,
/// upgraded item = basic + 500; 2000-2999 divisions; 3000-3999 hive; 4000-4099 resources;
/// 4100-4106 weather. NONE (9999) is the empty/random choice and has no prefab.
/// </summary>
public enum CardID
{
	MILITIA = 0,
	RANGER = 1,

	MKII_SPARK_JUMPER_ASSAULT_RIFLE = 1000,
	MKIII_PLASMA_ARC_SHOTGUN = 1001,
	TSP_LIFEGUARD_ARMOR = 1002,
	ATN_CAMO_SKIN = 1003,
	MED_PACK = 1004,
	MED_BOT = 1005,
	EX_MED_BOT = 1006,
	GUN_DRONE = 1007,
	VOID_MINE = 1008,
	HARPY_BIO_MECH_WINGS = 1009,
	TELEKINESIS = 1010,

	MED_BAY = 2000,
	WEAPONS_RESEARCH = 2001,
	PSYCHOGENICS_LAB = 2002,

	CORPSE_HOUND = 3000,
	SWARMER = 3001,
	OVERSEER = 3002,
	SMOKER = 3003,
	GATHERER = 3004,

	XENOSATHEM = 4003,
	XENOSATHEM3 = 4004,

	NIGHT = 4100,

	NONE = 9999
}
