// The card library and the store, in the menu scene the start builds: browsing and filtering the
// cards, the expansions for sale, an unpaid and a paid unlock, and restoring purchases.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class StoreTests
{
    const string Lib = "MenuCanvas/CardLibrary/";
    const string Store = "MenuCanvas/Xenostore/";

    /// <summary>Boots to the main menu (past the privacy question) and opens the named menu.</summary>
    static void Open(string menu, string data = null)
    {
        typeof(ExpansionManager).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Play.Start("AppController", data ?? Directory.CreateTempSubdirectory("game-test").FullName);
        Play.Do("wait 3", "click MenuCanvas/ConfirmDialog(Clone)/Button1", "wait 1", "click MenuCanvas/MainMenu/" + menu, "wait 1");
    }

    static string Text(string path) => Play.Find(path).GetComponent<Text>().text;
    static Card Shown() => Play.Find(Lib + "Card").GetComponentInChildren<CardView>().Card;
    static string Status() { Play.Do("wait 3"); return Text("MenuCanvas/StatusPanel/Status"); }
    static void Pick(string category) => Play.Do("click " + ObjectPath.Of(Play.Find(Lib + "Categories").GetComponentsInChildren<Text>().First(t => t.text == category).transform.parent.gameObject));

    /// <summary>Selects an expansion in the store (its buttons share one name) and returns the detail's unlock text.</summary>
    static string Select(ExpansionID id)
    {
        Button b = Object.FindObjectsOfType<ExpansionSelectionButton>().First(s => s.Expansion.id == id).GetComponent<Button>();
        ((IPointerTarget)b).Click();
        Play.Do("wait 0.1");
        return Text(Store + "Details/Unlock/Text");
    }

    [Fact]
    public void TheLibraryFiltersByExpansionSideAndWaveAndStepsThroughTheCardsWithTheirIndex()
    {
        Open("CardLibrary");
        string all = Text(Lib + "Index");
        Expansion first = ExpansionManager.AllExpansions()[0];
        Assert.Equal(first.title.ToUpper(), Text(Lib + "Categories/Category(Clone)/Text"));
        Play.Do("click " + Lib + "Categories/Category(Clone)", "click " + Lib + "Categories/Category(Clone)");   // the expansion, then ENEMY
        Assert.Equal(new[] { "CARDS>", first.title.ToUpper() + ">", "ENEMY>" },
            Play.Find(Lib + "Breadcrumbs").GetComponentsInChildren<Text>().Select(t => t.text));
        Play.Do("click " + Lib + "Categories/Category(Clone)");   // WAVE 1

        int n = int.Parse(Text(Lib + "Index").Split('/')[1]);
        Assert.InRange(n, 2, int.Parse(all.Split('/')[1]) - 1);
        var titles = new List<string>();
        for (int i = 1; i <= n; i++)
        {
            Card c = Shown();
            Assert.Equal(i + "/" + n + " ", Text(Lib + "Index"));
            Assert.True(c.type == CardType.HIVE && c.wave == 1 && first.Contains(c.id), c.id.ToString());
            titles.Add(c.title);
            Play.Do("click " + Lib + "Next");
        }
        Assert.Equal(titles[0], Shown().title);   // past the last comes the first again
        Assert.Equal(n, titles.Distinct().Count());
        Play.Do("click " + Lib + "Prev");
        Assert.Equal(n + "/" + n + " ", Text(Lib + "Index"));

        // A double click zooms the card; the zoomed view steps on, and closing shows the new card.
        string view = ObjectPath.Of(Shown().view.gameObject);
        Play.Do("click " + view, "click " + view);
        Assert.True(Play.Find(Lib + "Zoom").activeSelf);
        Play.Do("click " + Lib + "Zoom/NextZoom", "click " + Lib + "Zoom");
        Assert.False(Play.Find(Lib + "Zoom").activeSelf);
        Assert.Equal("1/" + n + " ", Text(Lib + "Index"));
        Assert.Equal(titles[0], Shown().title);

        Play.Do("click " + Lib + "Breadcrumbs/Crumb");   // the root crumb clears the filter and keeps the card on show
        Assert.Equal(all.Split('/')[1], Text(Lib + "Index").Split('/')[1]);
        Assert.Equal(titles[0], Shown().title);

        // A trait that leaves no card: stepping shows none and fails nothing. Back through the side
        // or the expansion crumb, the items are listed again without the trait chosen before.
        foreach (string crumb in new[] { "Crumb(Clone)[1]", "Crumb(Clone)" })
        {
            Play.Do("click " + Lib + "Breadcrumbs/Crumb");
            Pick("GRAFTING"); Pick("NORTEC"); Pick("ITEM");
            string items = Text(Lib + "Index").Split('/')[1];
            Pick("ARMOR");
            Play.Do("click " + Lib + "Prev", "click " + Lib + "Prev", "click " + Lib + "Next");
            Assert.Equal("0/0 ", Text(Lib + "Index"));
            AbilityTests.NoFaults();
            Play.Do("click " + Lib + "Breadcrumbs/" + crumb);
            if (crumb == "Crumb(Clone)") Pick("NORTEC");
            Pick("ITEM");
            Assert.Equal(items, Text(Lib + "Index").Split('/')[1]);
        }
    }

    [Fact]
    public void TheStoreListsTheExpansionsAndAnUnpaidUnlockFailsAndStaysLocked()
    {
        Open("Xenostore");
        Assert.True(Play.Find("MenuCanvas/MainMenu/Xenostore").GetComponent<Button>().interactable);
        Assert.Equal(ExpansionManager.AllExpansions().Where(e => e.id != 0).Select(e => e.title.ToUpper()),
            Object.FindObjectsOfType<ExpansionSelectionButton>().Select(b => b.buttonTitle.text));

        Expansion core = ExpansionManager.GetByID(ExpansionID.ONSLAUGHT);
        Assert.Equal(ExpansionManager.GetPrice(core), Select(ExpansionID.ONSLAUGHT));
        Assert.Equal(core.title.ToUpper(), Text(Store + "Details/Title"));
        Assert.Contains("CONTAINS:", Text(Store + "Details/Scroll/Description"));
        Play.Do("click " + Store + "Details/Unlock");
        Assert.False(Play.Find(Store + "Details").activeSelf);
        Assert.StartsWith("Your payment method has been declined", Status());
        Assert.False(core.Unlocked);
        Assert.Equal("", PlayerPrefs.GetString("receipt." + core.unibillID));
        Assert.Equal(ExpansionManager.GetPrice(core), Select(ExpansionID.ONSLAUGHT));

        Play.Do("click " + Store + "Restore", "wait 4");   // after the message before it
        Assert.Equal("Your purchases have been restored!", Status());
    }

    [Fact]
    public void APaidExpansionUnlocksWritesItsReceiptAndItsCoreIsOfferedInTheCreateDialogFromThenOn()
    {
        string data = Directory.CreateTempSubdirectory("game-test").FullName;
        Open("Xenostore", data);
        Expansion core = ExpansionManager.GetByID(ExpansionID.ONSLAUGHT);
        Select(ExpansionID.ONSLAUGHT);
        StoreStandIn.MarkPaid(core.unibillID);
        Play.Do("click " + Store + "Details/Unlock");
        Assert.StartsWith("Congratulations! You've unlocked", Status());
        Assert.Equal("true", PlayerPrefs.GetString("receipt." + core.unibillID));
        Assert.Equal("UNLOCKED", Select(ExpansionID.ONSLAUGHT));
        Assert.False(Play.Find(Store + "Details/Unlock").GetComponent<Button>().interactable);

        Open("NewGame", data);   // a new run: only the receipt pref says it is paid
        Assert.True(core.Unlocked);
        Assert.False(ExpansionManager.GetByID(ExpansionID.DREADMIRE).Unlocked);
        Play.Do("click MenuCanvas/NewGame/SoloPlay", "wait 1");
        Dropdown cores = Object.FindObjectOfType<CreateGameDialog>().coreGameDropdown;
        Assert.Equal(new[] { "ONSLAUGHT" }, cores.options.Select(o => o.text));
    }

    [Fact]
    public void WithNoCorePaidTheCreateDialogsOkCannotBePressedAndNoRoomIsMade()
    {
        Open("NewGame");
        Play.Do("click MenuCanvas/NewGame/SoloPlay", "wait 1");
        Assert.False(Play.Find("MenuCanvas/CreateGameDialog(Clone)/OK").GetComponent<Button>().interactable);
        Play.Do("click MenuCanvas/CreateGameDialog(Clone)/OK", "wait 1");
        Assert.Null(PhotonNetwork.room);
        Play.Do("click MenuCanvas/CreateGameDialog(Clone)/Close", "wait 1");
        Assert.Null(Play.Find("MenuCanvas/CreateGameDialog(Clone)"));
        Assert.True(Play.Find("MenuCanvas/NewGame").activeSelf);
    }
}
