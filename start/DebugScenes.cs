// The debug scene "XenoDebugger": the debugger with its lists, which loads AppController and survives the
// loads, so a game started from the menus runs in debug mode (no cost checks, no wave lock) at the forced
// wave and round, under the weather override, with its seeded item decks, trash and hive deck.
// DoubleTapTest sits on a child of it, so `click XenoDebugger/DoubleTapTest` reaches it after the loads.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static partial void RegisterDebug()
    {
        Add("XenoDebugger", XenoDebuggerScene);
    }

    static void XenoDebuggerScene()
    {
        XenoDebugger d = Object<XenoDebugger>("XenoDebugger");
        d.debugWeather = Weather.FOG;
        d.startItem = CardID.MKII_SPARK_JUMPER_ASSAULT_RIFLE;   // context menu "Test Items": 1000-1016
        d.endItem = CardID.ATLAS_ARMOR;
        d.startEnemy = CardID.ACID_LASHER;                      // context menu "Test Enemies": 3010-3016
        d.endEnemy = CardID.DEATHRIPPER;
        d.debugWave = 2;
        d.debugRound = 4;
        d.debugItemCards = new List<CardID> { CardID.SAVIOR_ARMOR, CardID.MED_PACK };
        d.debugEnemyCards = new List<CardID> { CardID.BRAIN_MANTIS, CardID.DEATHRIPPER, CardID.TUNNEL_WORM };
        d.debugTrashedCards = new List<CardID> { CardID.MED_BOT };
        Object<DoubleTapTest>("DoubleTapTest", d.transform);
    }
}
