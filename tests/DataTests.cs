// The game data under 002_RentaBex/Resources: every path the code loads resolves to the component it asks for,
// and the cards and expansions carry what a solo game reads from them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Loads prefabs and card assets from Resources and checks the components, ids and counts that the
/// game code reads from them.
/// </summary>
public class DataTests
{
    /// <summary>
    /// Resources.Load returns null when the path is missing or its root lacks a T. Assert.True
    /// takes the component through UnityEngine.Object's implicit bool conversion, so a failure
    /// names both the path and the expected type. Every caller can then use the result without a
    /// null check.
    /// </summary>
    static T Load<T>(string path) where T : Component
    {
        var c = Resources.Load<T>(path);
        Assert.True(c, path + " has no " + typeof(T).Name);
        return c;
    }

    /// <summary>
    /// The ranges are tried in order, so the first bound an id falls under picks the class. For
    /// example, 3015 passes the 1000, 2000 and 3000 bounds and lands on Enemy. 4050 gives
    /// ResourceCard, and anything from 4100 up gives WeatherCard.
    /// </summary>
    static Type ClassFor(CardID id) => (int)id switch
    {
        < 1000 => typeof(Troop), < 2000 => typeof(ItemCard), < 3000 => typeof(Division),
        < 4000 => typeof(Enemy), < 4100 => typeof(ResourceCard), _ => typeof(WeatherCard)
    };

    [Fact]
    public void EveryPathTheCodeLoadsResolvesToItsComponent()
    {
        Runtime.Reset();
        // Both dialog paths must carry the same DialogBox component, so one loop covers them.
        foreach (string p in new[] { "UI/DialogBox", "UI/ConfirmDialog" }) Load<DialogBox>(p);
        Load<CreateGameDialog>("UI/CreateGameDialog");
        Load<LobbyDivisionSelection>("UI/LobbyDivisionDialog");
        Assert.Equal(2, Load<VictoryDialog>("UI/VictoryDialog").buttons.Count);
        Load<NameSelectionDialog>("UI/NameSelectionDialog");
        Load<NordadexLogin>("UI/NordadexLogin");
        // Game is loaded twice so that two separate components, the notification center and the
        // PhotonView, can both be required on its root.
        Assert.True(Load<Game>("Game/Game").GetComponent<NotificationCenter>() && Load<Game>("Game/Game").GetComponent<PhotonView>());
        Assert.True(Load<TutorialGame>("Game/TutorialGame").GetComponent<NotificationCenter>());
        Assert.True(Load<PhotonView>("Game/Player").GetComponent<Xenoshyft.Player>());
        // This is only a lower bound, so adding tutorial steps keeps the check passing, while
        // removing any below 58 fails it.
        Assert.True(Load<TutorialController>("Game/TutorialPanel").steps.Count >= 58);
        Assert.True(Load<RectTransform>("Game/TutorialButton").GetComponent<Button>());
        Assert.Equal(DashboardType.WAVE, Load<CardDashboard>("Board/WaveDashboard").type);
        Assert.True(Load<CardDashboard>("Board/ItemDashboard").decks.Count >= 5);
        HiveDecks hive = Load<HiveDecks>("Board/HiveDecks");
        // Only decks that carry a CardIDContainerView are counted, across hive and boss lists
        // together. A deck without that view lowers the count below six and fails.
        Assert.True(hive.hiveDecks.Concat(hive.bossDecks).Count(d => d.GetComponent<CardIDContainerView>()) == 6);
        Assert.Equal(ContainerType.LIMBO, Load<Limbo>("Board/Limbo").GetComponent<CardContainer>().type);
        DivisionLane lane = Load<DivisionLane>("Board/DivisionLane");
        // Slots without a LaneSlotView are not counted, so exactly four of the nortec slots need
        // one.
        Assert.Equal(4, lane.nortecSlots.Count(s => s.GetComponent<LaneSlotView>()));
        Assert.Equal(ContainerType.HAND, Load<HandView>("Board/HandView").GetComponent<HandContainer>().type);
        Assert.Equal(ContainerType.DIVISION, Load<CardContainerView>("Board/DivisionContainerView").GetComponent<CardContainer>().type);
        Load<CardView>("CardView"); Load<DivisionView>("DivisionView"); Load<WeatherView>("WeatherView");
        // Loading as Transform accepts any prefab root, because every GameObject has one; the real
        // check is the extra component asked for on it.
        Assert.True(Load<Transform>("DeckModel").GetComponent<Renderer>());
        Assert.True(Load<Transform>("DamageFX").GetComponent<Text>());
        // Every container is networked and drawn by its own view (the container links itself to it at Awake).
        foreach (string p in new[] { "Board/WaveDashboard", "Board/ItemDashboard", "Board/Limbo", "Board/DivisionLane", "Board/HandView", "Board/DivisionContainerView" })
            Assert.All(Load<Transform>(p).GetComponentsInChildren<CardContainer>(true),
                c => Assert.True(c.GetComponent<PhotonView>() && c.GetComponent<CardContainerView>(), p + ": " + c.name));

        // Each CardID member except NONE needs a prefab at Card.PathForID, so adding an enum
        // member without its asset fails here.
        foreach (CardID id in Enum.GetValues(typeof(CardID)).Cast<CardID>().Where(i => i != CardID.NONE))
        {
            Card c = Load<Card>(Card.PathForID(id));
            // Three rules at once: the concrete class matches ClassFor's range, the stored id
            // equals the one asked for, and the type field agrees with Card.CardTypeForID.
            Assert.True(c.GetType() == ClassFor(id) && c.id == id && c.type == Card.CardTypeForID(id), id + " is not the card its id implies");
            // Division ids also load by enum name from the divisions folder. Assert.Same requires
            // that path to give the very object PathForID gave.
            if (id.IsDivision()) Assert.Same(c, Load<Division>("Cards/Divisions/" + id));
        }
        // Seven expansions are listed by hand, and each asset's stored id must equal the enum its
        // file is named after.
        foreach (ExpansionID id in new[] { ExpansionID.ONSLAUGHT, ExpansionID.DREADMIRE, ExpansionID.HIVE_COMMON, ExpansionID.AYVON,
                                           ExpansionID.NORTEC_ELITE, ExpansionID.PSYCHOGENICS, ExpansionID.GRAFTING })
            Assert.Equal(id, Load<Expansion>("Expansions/" + id).id);
    }

    [Fact]
    public void ExpansionsHoldWhatASoloGameReadsFromThem()
    {
        Runtime.Reset();
        // The persistent data path goes to a fresh, empty temp folder before the expansions are
        // read. Nothing from another run is there when every expansion is expected locked.
        Application.persistentDataPath = System.IO.Directory.CreateTempSubdirectory("data-test").FullName;
        // Loading the whole folder must give exactly seven expansions, the same seven the other
        // test lists by name.
        List<Expansion> all = Prefabs.LoadAll("Expansions", typeof(Expansion)).Cast<Expansion>().ToList();
        Assert.Equal(7, all.Count);
        Assert.All(all, e => Assert.False(e.Unlocked));
        // The troop deck count is the wave dashboard's decks minus three. For example, 8 decks
        // leave 5 troop decks, so each core's first five troop cards must all be non-hero.
        int troopDecks = Load<CardDashboard>("Board/WaveDashboard").decks.Count - 3;
        foreach (Expansion core in all.Where(e => e.IsCore))
        {
            // Take stops short on a core with fewer troop cards, and the count then falls below
            // troopDecks and fails.
            Assert.True(core.troopCards.Take(troopDecks).Count(t => !t.IsHeroTroop()) == troopDecks, core.id + " fills the troop decks");
            // GetType is compared exactly, so a militia card of any Troop subclass fails.
            Assert.False(Card.LoadByID(core.militia).GetType() != typeof(Troop));
            Assert.True(core.divisions.Length >= Game.MAX_PLAYERS, core.id + " has a division for each slot");
        }
        foreach (ExpansionID src in new[] { ExpansionID.HIVE_COMMON, ExpansionID.AYVON })
        {
            Expansion e = all.Single(x => x.id == src);
            // Both arrays are indexed by wave minus one, which is why the checks below compare
            // against w + 1.
            CardID[][] hive = { e.hiveWave1, e.hiveWave2, e.hiveWave3 }, bosses = { e.bossesWave1, e.bossesWave2, e.bossesWave3 };
            for (int w = 0; w < 3; w++)
            {
                // Four copies of each id must cover the hardest round of four lanes (5 each, 2 of them bosses).
                Assert.True(hive[w].Length * 4 >= 18 && bosses[w].Length >= 2, src + " wave " + (w + 1));
                Assert.All(hive[w].Concat(bosses[w]), id => Assert.Equal(w + 1, Card.LoadByID(id).wave));
                // The cast throws if a boss id does not load as an Enemy, which fails the test as
                // well.
                Assert.All(bosses[w], id => Assert.True(((Enemy)Card.LoadByID(id)).boss));
            }
        }
        foreach (Expansion e in all)
        {
            var ids = new List<CardID>();
            // GetAllCardIDs fills the list passed to it, and the expansion's division ids are
            // added before every id is loaded.
            e.GetAllCardIDs(ids);
            Assert.All(ids.Concat(e.divisions.Select(d => d.id)), id => Assert.True(Card.LoadByID(id), id + " of " + e.id));
            // Each hero troop must name a basic troop that exists in CardID.
            Assert.All(e.troopCards.Where(t => t.IsHeroTroop()), t => Assert.True(Enum.IsDefined(typeof(CardID), t.GetBasicTroop())));
        }
    }
}
