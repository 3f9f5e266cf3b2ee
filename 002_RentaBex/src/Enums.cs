using System;

/// <summary>
/// Id 0 is no expansion: NONE (always owned), never sold (Skip), left out of the DLC list (BaseGame).
/// The first name of a value is the one ToString gives.
/// </summary>
public enum ExpansionID
{
	NONE = 0, BaseGame = 0, Skip = 0,
	ONSLAUGHT = 1, DREADMIRE = 2, HIVE_COMMON = 3, AYVON = 4, NORTEC_ELITE = 5, PSYCHOGENICS = 6, GRAFTING = 7
}

/// <summary>
/// The code names the troop type NORTEC_TROOP, TROOP, NORTEC and ENEMY (the card that sits in a
/// lane slot); they are one value.
/// </summary>
public enum CardType
{
	NORTEC_TROOP = 0, TROOP = 0, NORTEC = 0, ENEMY = 0,
	ITEM, HIVE, RESOURCE, DIVISION, WEATHER
}

/// <summary>The dashboard decks are tested as EXPLORE, ALIEN_DECK and STORE: one value.</summary>
public enum ContainerType
{
	NONE, DEFAULT, DECK, HAND, LANE, DIVISION, HEROIC, LIMBO,
	EXPLORE, ALIEN_DECK = EXPLORE, STORE = EXPLORE
}

/// <summary>ADD, INSERTED and ADDED follow each placement (a Void Mine watches the first card of its slot on INSERTED); REMOVE comes before a
/// card leaves, REMOVED after; TRASHED when it lands in the trash.</summary>
public enum ContainerOperation { ADD, INSERTED, ADDED, REMOVE, REMOVED, TRASHED }

/// <summary>PRE_GAME to WRAP_UP are stepped with +1 (Game.NextPhase).</summary>
public enum GamePhase { NONE, NULL, PRE_GAME, GAME_START, DRAW, ACQUIRE, DEPLOY, COMBAT, WRAP_UP, GAME_OVER, BRAWL }

/// <summary>COMBAT_START, then REVEAL to WRAP_UP in a cycle (Game.NextCombatPhase); the rest are never
/// stepped into. Blockers are assigned, and reveal effects resolved, in the reveal step.</summary>
public enum CombatPhase
{
	NONE, COMBAT_START, REVEAL, REACTION, FIGHT, ADVANCEMENT, WRAP_UP,
	ENCOUNTER, INITIATIVE, DAMAGE, COMBAT_END, BLOCK_ASSIGNMENT = REVEAL, RESOLVING = REVEAL
}

/// <summary>The value is the base's hit points per division; a lower value is harder.</summary>
public enum GameDifficulty { HARD = 10, NORMAL = 15, EASY = 20 }

public enum EnemyType { NONE, HIVE, BROOD }

[Flags]
public enum Weather { NONE = 0, FOG = 1, MONSOON = 2, NIGHT = 4 }

/// <summary>The value indexes CardView.traitSprites.</summary>
public enum ItemTrait { NONE, EQUIPMENT, WEAPON, ARMOR, GRAFT, PSYCHOGENIC, MEDICAL, TECHNOLOGY, INSTANT }

public enum Notification
{
	NONE,
	GAME_START, GAME_OVER, VICTORY, DIVISION_REMOVED,
	ROUND_STARTED, ROUND_ENDED, PHASE_STARTED, PHASE_ENDED,
	COMBAT_PHASE_STARTED, COMBAT_PHASE_ENDED, FIGHT_ROUND_STARTED, FIGHT_ROUND_ENDED, COMBAT_FIGHT_ENDED,
	BASE_TOOK_DAMAGE, WEATHER_CHANGED, DASHBOARD_DECK_INITIALIZED,
	CARD_PLAYED, CARD_PLAY_CANCELED, CARD_ACQUIRED, CARD_ACQUIRE_CANCELED, CARD_TRASHED, CARD_BURNED,
	CARD_WOULD_BE_KILLED, CARD_KILLED, CARD_ADVANCED, CARD_ZOOMED,
	HIVE_REVEALED, HIVE_CARD_HIGHLIGHTED,
	ABILITY_PLAYED, ABILITY_TRIGGERED, ABILITY_CANCELED, ABILITY_IS_TARGETTING
}

public enum ProcType
{
	ON_TOOK_DAMAGE, ON_ATTACK, ON_DEATH, ON_REVEAL, ON_BEFORE_REVEAL, ON_KILL, ON_BASE_DAMAGE,
	ON_ATTACK_DAMAGE, ON_BEFORE_ATTACK, ON_AFTER_DEATH, ON_BEFORE_TAKE_DAMAGE, ON_WILL_KILL
}

public enum GameStartMode { NORMAL, NEW_GAME, LOAD, TUTORIAL }

public enum DashboardType { WAVE, ITEM }

public enum BrowsingMode { NONE, HORIZONTAL }

public enum CameraMode { TOP, LANE }

/// <summary>Ids of the achievement components; the code names none.</summary>
public enum AchievementID { }
