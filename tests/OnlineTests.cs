// Online play on the in-process sign-in, account and lobby servers and Photon's in-process cloud: the
// account (sign-up, login, profile, logout), the lobby (rooms, players, chat, join, create), the game
// lobby and invitations. Other players are other connections of this process (LobbyServer.Join) and
// players or rooms the cloud adds (PhotonCloud.AddPlayer, AddRoom).
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RentaBex.PlayReal.Plugin.Network;
using TorsaNix.RestApi;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Drives the account, lobby, game lobby and invitation menus by path. The in-process servers and
/// cloud stand in for other players' clients and rooms.
/// </summary>
public class OnlineTests
{
    const string Login = "MenuCanvas/NordadexLogin/";
    const string Choose = Login + "ChooseALogin/";
    const string Lobby = "MenuCanvas/NordadexLobby/";
    const string GL = "MenuCanvas/GameLobby/";
    /// <summary>
    /// Invitations arrive in the generic confirm dialog clone, so this path names that dialog.
    /// </summary>
    const string Invitation = "MenuCanvas/ConfirmDialog(Clone)/";

    static string Text(string path) => Play.Find(path).GetComponent<Text>().text;
    /// <summary>
    /// Unlike a plain activeSelf check, a missing object counts as hidden, and so does one under an
    /// inactive parent.
    /// </summary>
    static bool Shown(string path) { GameObject go = Play.Find(path); return go != null && go.activeInHierarchy; }
    static bool Interactable(string path) => Play.Find(path).GetComponent<Selectable>().interactable;

    /// <summary>Boots to the new-game menu, past the first-run privacy question.</summary>
    static void NewGame()
    {
        Play.Start("AppController");
        // Button1 answers the first-run privacy question before NEW GAME is reachable.
        Play.Do("click MenuCanvas/ConfirmDialog(Clone)/Button1", "wait 1", "click MenuCanvas/MainMenu/NewGame", "wait 1");
    }

    /// <summary>Logs in through the popups that ONLINE (or PROFILE) opens without a token.</summary>
    static void LogIn(string login, string password, string entry = "NordadexLobby")
    {
        // Without a token, the entry button opens the login popups. The caller picks which entry
        // button starts them.
        Play.Do("click MenuCanvas/NewGame/" + entry, "click " + Login + "DoYouHaveAnAccount/Yes");
        Credentials(login, password);
    }

    static void Credentials(string login, string password)
    {
        // Each step waits 0.1 seconds for the server's reply before the next popup is used.
        Play.Do("type " + Login + "Login/Input " + login, "click " + Login + "Login/OK", "wait 0.1",
            "type " + Login + "EnterPassword/Input " + password, "click " + Login + "EnterPassword/OK", "wait 0.1");
    }

    /// <summary>Ann's account, logged in, in the online lobby once connected; Bob has an account too.</summary>
    static int AnnInTheLobby(bool coreUnlocked = false)
    {
        NewGame();
        // The returned account id is what invitation messages address. The second account is added
        // right after, and the tests address it as ann + 1.
        int ann = AccountServer.AddAccount("Ann", "secret1", "ann@example.com");
        AccountServer.AddAccount("Bob", "secret2", "bob@example.com");
        // The core's purchase is marked before login, so joins and game creation see the core as
        // unlocked.
        if (coreUnlocked) StoreStandIn.MarkPaid(ExpansionManager.GetByID(ExpansionID.ONSLAUGHT).unibillID);
        LogIn("Ann", "secret1");
        // The first click after login only signs in. After 3 seconds for the connection, a second
        // click on the same button opens the lobby.
        Play.Do("wait 3", "click MenuCanvas/NewGame/NordadexLobby", "wait 1");
        return ann;
    }

    /// <summary>Another client's open room with the core (and expansions) it plays, as the lobby lists it.</summary>
    static Room AddRoom(string name, string expansions, bool open = true)
    {
        // Only properties listed for the lobby reach the room list, and a game panel reads both
        // expansions and difficulty.
        var options = new RoomOptions { maxPlayers = 4, isOpen = open, customRoomPropertiesForLobby = new[] { "expansions", "difficulty" } };
        // The lobby shows the part of the name before "---", upper-cased, as the asserts expect.
        // The expansions value is a comma-separated list, so "1,3" gives two icons.
        return PhotonCloud.AddRoom(name + "---1a2b", "Bob", options, new Hashtable { { "expansions", expansions }, { "difficulty", (int)GameDifficulty.NORMAL } });
    }

    /// <summary>The chat lines a connection receives.</summary>
    static List<string> Heard(ServerConnection c)
    {
        var heard = new List<string>();
        // Lines are added as chat events arrive, so a caller must wait before reading the list.
        c.ClientChatEvent += m => heard.Add(m.sender.name + ": " + m.text);
        return heard;
    }

    /// <summary>
    /// What reaches this client when a joined player's own client instantiates its Player (its Game.CreateLocalPlayer RPC):
    /// no other client runs in this process, so the copy is made here with that player as its owner.
    /// </summary>
    static Xenoshyft.Player RemotePlayer(PhotonPlayer remote, int slot)
    {
        // The slot index and the owning player go in as instantiation data, the same as the
        // owner's own RPC would pass.
        return PhotonCloud.Instantiate(remote, "Game/Player", new object[] { slot, remote }).GetComponent<Xenoshyft.Player>();
    }

    // ---------------------------------------------------------------- account (J11)
    [Fact]
    public void SignUpCreatesTheAccountSignsInAndOpensTheLobby()
    {
        NewGame();
        Play.Do("click MenuCanvas/NewGame/NordadexLobby");
        Assert.True(Shown(Login + "DoYouHaveAnAccount"));
        Play.Do("click " + Login + "DoYouHaveAnAccount/No", "type " + Login + "Welcome/Email ann@example", "click " + Login + "Welcome/SignUp");
        // An address without a dot in its domain part is refused before any account is made.
        Assert.Equal("The e-mail is invalid", Text(Login + "Welcome/Error"));

        Play.Do("type " + Login + "Welcome/Email ann@example.com", "click " + Login + "Welcome/SignUp", "wait 0.1",
            "type " + Choose + "Login Ann", "wait 1", "type " + Choose + "Password secret1", "click " + Choose + "OK", "wait 0.5");
        Assert.Equal("ACCOUNT CREATED", Text(Login + "Message/Title"));
        Assert.Equal("Ann", NordadexManager.instance.UserDetails.LoginName);

        // Confirming the message, waiting 3 seconds to connect, then clicking again opens the
        // lobby.
        Play.Do("click " + Login + "Message/OK", "wait 3", "click MenuCanvas/NewGame/NordadexLobby", "wait 1");
        Assert.True(Shown("MenuCanvas/NordadexLobby"));
        Assert.Equal("Ann", NordadexManager.instance.LocalPlayer.name);
    }

    [Fact]
    public void ChoosingALoginNeedsAnAvailableNameAndAPasswordOfSixOrMore()
    {
        NewGame();
        AccountServer.AddAccount("Bob", "secret2", "bob@example.com");
        Play.Do("click MenuCanvas/NewGame/NordadexLobby", "click " + Login + "DoYouHaveAnAccount/No",
            "type " + Login + "Welcome/Email ann@example.com", "click " + Login + "Welcome/SignUp", "wait 0.1");
        // "bob" clashes with the existing "Bob", so the availability check ignores case.
        Play.Do("type " + Choose + "Login bob", "wait 1", "type " + Choose + "Password secret1");
        Assert.Equal("Login already in use.", Text(Choose + "Error"));
        Assert.False(Interactable(Choose + "OK"));

        // "secre" has five characters, one short of the minimum, so OK stays disabled even with an
        // available login.
        Play.Do("type " + Choose + "Login Ann", "wait 1", "type " + Choose + "Password secre");
        Assert.True(Play.Find(Choose + "LoginAvailable").GetComponent<Toggle>().isOn);
        Assert.Equal("Password must be at least 6 characters long.", Text(Choose + "Error"));
        Assert.False(Interactable(Choose + "OK"));
        // Six characters clear the error and enable OK.
        Play.Do("type " + Choose + "Password secret");
        Assert.Equal("", Text(Choose + "Error"));
        Assert.True(Interactable(Choose + "OK"));
    }

    [Fact]
    public void LoginRefusesAnUnknownNameAndAWrongPasswordWithTheirMessagesAndOffersAReset()
    {
        NewGame();
        AccountServer.AddAccount("Bob", "secret2", "bob@example.com");
        // An unknown login fails at the login step, and the password popup is never reached.
        LogIn("nobody", "secret2");
        Assert.Equal("Login or e-mail not found", Text(Login + "Login/Error"));

        // An e-mail address is accepted as the login, so only the wrong password is refused.
        Credentials("bob@example.com", "secret");
        Assert.Equal("Invalid login or password.", Text(Login + "EnterPassword/Error"));
        Assert.False(NordadexManager.instance.HasPrivateToken);

        Play.Do("click " + Login + "EnterPassword/ResetPassword", "wait 0.1");
        Assert.Equal("RESET PASSWORD", Text(Login + "Message/Title"));
        Play.Do("click " + Login + "Message/OK", "type " + Login + "EnterPassword/Input secret2", "click " + Login + "EnterPassword/OK", "wait 0.1");
        Assert.False(Shown(Login + "EnterPassword"));
        Assert.True(NordadexManager.instance.HasPrivateToken);
        Assert.Equal("Bob", NordadexManager.instance.UserDetails.LoginName);
    }

    [Fact]
    public void TheProfileShowsTheAccountWithItsStoredStatsAndLogoutSignsOut()
    {
        NewGame();
        int bob = AccountServer.AddAccount("Bob", "secret2", "bob@example.com");
        LogIn("Bob", "secret2", "Profile");
        Play.Do("wait 0.5");
        // The end of a game counts a result and saves the stats (GameController), here three wins and a loss.
        var stats = (Stats)typeof(NordadexManager).GetField("stats", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(NordadexManager.instance);
        stats.Victories = 3;
        stats.Losses = 1;
        NordadexManager.instance.SaveStats();

        Play.Do("wait 0.1", "click MenuCanvas/NewGame/Profile", "click MenuCanvas/Profile/Logout", "wait 1");
        Assert.False(Shown("MenuCanvas/Profile"));
        Assert.False(NordadexManager.instance.HasPrivateToken);
        // Logout clears both the token and the local player, and the profile closes.
        Assert.Null(NordadexManager.instance.LocalPlayer);

        LogIn("Bob", "secret2", "Profile");   // the stats come back from the server
        Play.Do("wait 0.5", "click MenuCanvas/NewGame/Profile");
        // The win rate is 3 / (3 + 1) = 0.75, formatted as a one-decimal percentage in the current
        // culture.
        Assert.Equal(new[] { "Bob", "bob@example.com", "ID: " + bob, "3", "1", 0.75f.ToString("P1") },
            new[] { "Name", "Email", "ID", "Wins", "Losses", "WinRate" }.Select(l => Text("MenuCanvas/Profile/" + l)));
        Assert.False(Shown("MenuCanvas/Profile/Steam"));   // no partner account linked
    }

    // ---------------------------------------------------------------- lobby (J12)
    [Fact]
    public void TheLobbyListsOpenRoomsAndPlayersAndCarriesChatBetweenTwoConnections()
    {
        NewGame();
        AccountServer.AddAccount("Ann", "secret1", "ann@example.com");
        AccountServer.AddAccount("Bob", "secret2", "bob@example.com");
        ServerConnection bob = LobbyServer.Join("Bob", "secret2");
        List<string> heard = Heard(bob);
        // This line is sent before the client logs in, yet it still shows first in the client's
        // chat.
        bob.MultiCastChatRequest("anyone?");
        // The closed room is added too, to show that only open rooms are listed.
        AddRoom("Bob's Game", "1,3");
        AddRoom("Closed Game", "1", open: false);
        LogIn("Ann", "secret1");
        Play.Do("wait 3", "click MenuCanvas/NewGame/NordadexLobby", "wait 1");
        // A room added after the lobby opens stays unlisted until the next read of the room list.
        AddRoom("Cid's Game", "2");
        Assert.DoesNotContain("CID'S GAME", Play.Do("show"));

        Play.Do("wait 5");   // the room list is read again every five seconds
        string shown = Play.Do("show");
        Assert.Contains(Lobby + "Games/GamePanel(Clone)/Name: BOB'S GAME", shown);
        Assert.Contains(Lobby + "Games/GamePanel(Clone)/Players: 1/4 PLAYERS", shown);
        Assert.Contains(Lobby + "Games/GamePanel(Clone)/Difficulty: NORMAL", shown);
        Assert.Contains("CID'S GAME", shown);
        Assert.DoesNotContain("CLOSED GAME", shown);
        // The "1,3" expansions value gives two icons in that room's panel.
        Assert.Equal(2, Object.FindObjectsOfType<GamePanel>().Single(p => p.roomInfo.name.StartsWith("Bob")).expansionsHolder.childCount);
        Assert.Contains(Lobby + "Players/Player(Clone)/Name: Bob", shown);

        Play.Do("type " + Lobby + "Chat/Input hello Bob", "wait 0.1");
        bob.MultiCastChatRequest("hi Ann");
        Play.Do("wait 0.1");
        // The client's own line is labelled YOU, between the line sent before login and the reply.
        Assert.Equal("Bob: anyone?\nYOU: hello Bob\nBob: hi Ann", Text(Lobby + "Chat/Messages"));
        // The other connection hears the client's line under its account name.
        Assert.Contains("Ann: hello Bob", heard);

        Play.Do("click " + Lobby + "Players/Player(Clone)/Buddy", "wait 0.1");
        // Adding a buddy swaps the Buddy button for Remove on that player's row.
        Assert.Equal("Bob", NordadexManager.instance.buddies.Single().name);
        Assert.False(Shown(Lobby + "Players/Player(Clone)/Buddy"));
        Assert.True(Shown(Lobby + "Players/Player(Clone)/Remove"));

        // A room whose panel can't be filled (made without a difficulty) is retried once a refresh, not over and over.
        var options = new RoomOptions { maxPlayers = 4, isOpen = true, customRoomPropertiesForLobby = new[] { "expansions" } };
        PhotonCloud.AddRoom("Old Game---1a2b", "Bob", options, new Hashtable { { "expansions", "1" } });
        int logged = Runtime.LogLines.Count;
        Play.Do("wait 10");
        // Ten seconds cover about two reads of the list. The range 1 to 4 allows for timing around
        // the refreshes while still failing on a throw every frame.
        Assert.InRange(Runtime.LogLines.Skip(logged).Count(l => l.StartsWith("EXCEPTION")), 1, 4);
    }

    [Fact]
    public void IgnoringAPlayerDropsTheirInvitationsUntilRemoved()
    {
        int ann = AnnInTheLobby();
        ServerConnection bob = LobbyServer.Join("Bob", "secret2");
        Play.Do("wait 0.5", "click " + Lobby + "Players/Player(Clone)/Ignore", "wait 0.1");
        Assert.True(Shown(Lobby + "Players/Player(Clone)/Remove"));
        // An invitation is a chat line: "/invite:", the target account id, the room name and a
        // last field, joined by colons.
        bob.MultiCastChatRequest("/invite:" + ann + ":Bob's Game---1a2b:1");
        Play.Do("wait 0.5");
        // The ignored sender's invitation is dropped, so no dialog appears.
        Assert.False(Shown(Invitation));

        Play.Do("click " + Lobby + "Players/Player(Clone)/Remove", "wait 0.1");
        Assert.True(Shown(Lobby + "Players/Player(Clone)/Ignore"));
        bob.MultiCastChatRequest("/invite:" + ann + ":Bob's Game---1a2b:1");
        Play.Do("wait 0.5");
        // After Remove, the same invitation opens the dialog.
        Assert.True(Shown(Invitation));
    }

    [Fact]
    public void JoinIsRefusedForALockedCoreAndJoinsOnceTheCoreIsUnlocked()
    {
        AnnInTheLobby();
        Room room = AddRoom("Bob's Game", "1");
        Play.Do("wait 5", "click " + Lobby + "Games/GamePanel(Clone)", "click " + Lobby + "JoinGame", "wait 1");
        Assert.Equal("CAN'T JOIN GAME", Text("MenuCanvas/DialogBox(Clone)/Title"));
        Assert.Equal("The selected game uses 'ONSLAUGHT' as the core game.", Text("MenuCanvas/DialogBox(Clone)/Text"));
        // The refused join must leave no room joined.
        Assert.Null(PhotonNetwork.room);

        StoreStandIn.MarkPaid(ExpansionManager.GetByID(ExpansionID.ONSLAUGHT).unibillID);
        // The dialog is closed and the panel selected again before joining, this time with the
        // core paid.
        Play.Do("click MenuCanvas/DialogBox(Clone)/Button0", "click " + Lobby + "Games/GamePanel(Clone)", "click " + Lobby + "JoinGame", "wait 1");
        Assert.Equal(room.name, PhotonNetwork.room.name);
        // The count of two is the room's creator plus this client.
        Assert.Equal(2, room.playerCount);
        Assert.True(Shown("MenuCanvas/GameLobby"));
    }

    [Fact]
    public void BrowseGamesFiltersTheRoomsByNameAndJoins()
    {
        AnnInTheLobby();
        AddRoom("Bob's Game", "1");
        StoreStandIn.MarkPaid(ExpansionManager.GetByID(ExpansionID.DREADMIRE).unibillID);
        Room cid = AddRoom("Cid's Game", "2");
        Play.Do("click " + Lobby + "JoinGameMenu", "wait 1");
        Assert.Contains("CID'S GAME", Play.Do("show"));
        // JoinGame stays disabled until a game panel is selected.
        Assert.False(Interactable("MenuCanvas/JoinGameMenu/JoinGame"));

        // The lower-case filter matches the upper-cased name, and 1.5 seconds let the list apply
        // it.
        Play.Do("type MenuCanvas/JoinGameMenu/Filter cid", "wait 1.5");
        string shown = Play.Do("show");
        Assert.Contains("MenuCanvas/JoinGameMenu/Games/Content/GamePanel(Clone)/Name: CID'S GAME", shown);
        Assert.DoesNotContain("BOB'S GAME", shown);
        Play.Do("click MenuCanvas/JoinGameMenu/Back", "wait 1", "click " + Lobby + "JoinGameMenu", "wait 1");
        // Reopening the menu clears the filter, so the other room is listed again.
        Assert.Contains("BOB'S GAME", Play.Do("show"));   // reopened with the filter cleared

        Play.Do("type MenuCanvas/JoinGameMenu/Filter cid", "wait 1.5");
        Play.Do("click MenuCanvas/JoinGameMenu/Games/Content/GamePanel(Clone)", "click MenuCanvas/JoinGameMenu/JoinGame", "wait 1");
        Assert.Equal(cid.name, PhotonNetwork.room.name);
    }

    // ---------------------------------------------------------------- game lobby (J13)
    [Fact]
    public void CreateGameOpensTheGameLobbyWhereASecondPlayerReadiesAndTheOwnerStarts()
    {
        AnnInTheLobby(coreUnlocked: true);
        Play.Do("click " + Lobby + "CreateGame", "wait 1", "click MenuCanvas/CreateGameDialog(Clone)/OK", "wait 2");
        Room room = PhotonNetwork.room;
        // The default dialog makes a four-player room.
        Assert.Equal(4, room.maxPlayers);
        Assert.Equal("Ann (Owner)", Text(GL + "Slot1/Name"));
        Assert.Equal("WAITING FOR PLAYER...", Text(GL + "Slot2/Name"));
        // Closing the fourth slot lowers the room's player cap to three.
        Play.Do("click " + GL + "Slot4/Slot", "wait 0.5");
        Assert.Equal("SLOT CLOSED", Text(GL + "Slot4/Name"));
        Assert.Equal(3, room.maxPlayers);

        PhotonPlayer bob = PhotonCloud.AddPlayer(room, "Bob", "2");
        // Slot data counts from zero, so slot 1 shows in the second row, Slot2.
        Xenoshyft.Player bobs = RemotePlayer(bob, 1);
        Play.Do("wait 0.5");
        Assert.Equal("Bob", Text(GL + "Slot2/Name"));
        // START stays disabled while the joiner is not ready.
        Assert.False(Interactable(GL + "StartGame"));
        Play.Do("click " + GL + "Slot2/Mute", "wait 0.5");
        // Clicking Mute flips that row's button label to UNMUTE.
        Assert.Equal("UNMUTE", Text(GL + "Slot2/Mute/Text"));

        // Bob's client picks a division and readies.
        Game.SelectDivision(CardID.MED_BAY, bob);
        bobs.SetReady(true);
        Play.Do("wait 0.5");
        Assert.True(Shown(GL + "Slot2/Ready"));
        Assert.Equal("START GAME", Text(GL + "StartGame/Text"));
        Assert.True(Interactable(GL + "StartGame"));
        Play.Do("click " + GL + "StartGame", "wait 1");
        // Starting closes the room and hides it from the lobby.
        Assert.False(room.open);
        Assert.False(room.visible);
    }

    [Fact]
    public void TheOwnerInvitesLobbyPlayersKicksAJoinerAndLeaves()
    {
        int ann = AnnInTheLobby(coreUnlocked: true);
        ServerConnection bob = LobbyServer.Join("Bob", "secret2");
        AccountServer.AddAccount("Cid", "secret3", "cid@example.com");
        LobbyServer.Join("Cid", "secret3");
        List<string> heard = Heard(bob);
        // Both other accounts are in the lobby before the game is made, so the invite panel can
        // list them.
        Play.Do("wait 0.5", "click " + Lobby + "CreateGame", "wait 1", "click MenuCanvas/CreateGameDialog(Clone)/OK", "wait 2",
            "click " + GL + "Slot2/Invite", "wait 0.1");
        // The panel opens on all online players, with each row unticked.
        Assert.Equal("ONLINE PLAYERS", Text(GL + "InvitePanel/Filter"));
        Assert.Contains(GL + "InvitePanel/Players/Player(Clone): [toggle off] Bob", Play.Do("show"));
        Play.Do("click " + GL + "InvitePanel/FriendsOnly", "wait 0.1");
        Assert.Equal("ONLINE FRIENDS", Text(GL + "InvitePanel/Filter"));
        // The friends-only filter hides every player who is not a buddy.
        Assert.False(Shown(GL + "InvitePanel/Players/Player(Clone)"));   // Bob is no buddy

        Play.Do("click " + GL + "InvitePanel/FriendsOnly", "click " + GL + "InvitePanel/Players/Player(Clone)", "click " + GL + "InvitePanel/Invite", "wait 0.5");
        Assert.False(Shown(GL + "InvitePanel"));
        Room room = PhotonNetwork.room;
        // The invitation goes out through chat with the second account's id, the room name and 1.
        Assert.Contains("Ann: /invite:" + (ann + 1) + ":" + room.name + ":1", heard);   // to Bob

        // Bob, ticked in the first row, leaves the lobby; after the list is read again Cid holds that row, unticked, and no one is invited.
        Play.Do("click " + GL + "Slot2/Invite", "click " + GL + "InvitePanel/Players/Player(Clone)");
        bob.ExitLobbyRequest();
        Play.Do("wait 0.5", "click " + GL + "InvitePanel/FriendsOnly", "click " + GL + "InvitePanel/FriendsOnly");
        Assert.Contains(GL + "InvitePanel/Players/Player(Clone): [toggle off] Cid", Play.Do("show"));
        // With no one ticked after the reread, Invite is disabled.
        Assert.False(Interactable(GL + "InvitePanel/Invite"));
        Play.Do("click " + GL + "InvitePanel/Close");

        // The new joiner takes slot index 1, the second row, where the kick is then clicked.
        RemotePlayer(PhotonCloud.AddPlayer(room, "Cid", "3"), 1);
        Play.Do("wait 0.5", "click " + GL + "Slot2/Kick", "wait 0.5");
        // Kicking leaves only the owner in the room and frees the row.
        Assert.Equal(1, room.playerCount);
        Assert.Equal("WAITING FOR PLAYER...", Text(GL + "Slot2/Name"));

        Play.Do("click " + GL + "QuitGame", "wait 1");
        // Quitting leaves the Photon room and goes back to the lobby.
        Assert.Null(PhotonNetwork.room);
        Assert.True(Shown("MenuCanvas/NordadexLobby"));
    }

    [Fact]
    public void AJoinerAfterAClosedSlotGetsTheDivisionItPicks()
    {
        AnnInTheLobby(coreUnlocked: true);
        Play.Do("click " + Lobby + "CreateGame", "wait 1", "click MenuCanvas/CreateGameDialog(Clone)/OK", "wait 2",
            "click " + GL + "Slot2/Slot", "wait 0.5");
        PhotonPlayer bob = PhotonCloud.AddPlayer(PhotonNetwork.room, "Bob", "2");
        Xenoshyft.Player bobs = RemotePlayer(bob, 2);   // the slot after the closed one
        Play.Do("wait 0.5");
        // The joiner given slot index 2 shows in the third row.
        Assert.Equal("Bob", Text(GL + "Slot3/Name"));
        Game.SelectDivision(CardID.MED_BAY, bob);
        Play.Do("wait 0.5");
        // The division picked for the joiner must be controlled by the joiner's Player copy.
        Assert.Same(bobs, Game.instance.divisions.Single(d => d.id == CardID.MED_BAY).controller);
    }

    // ---------------------------------------------------------------- invitations (J14)
    [Fact]
    public void AnInvitationToTheAccountOffersAcceptOrRejectWhereTheMenuAllowsAndAcceptJoins()
    {
        int ann = AnnInTheLobby(coreUnlocked: true);
        ServerConnection bob = LobbyServer.Join("Bob", "secret2");
        Room room = AddRoom("Bob's Game", "1");
        // An invitation for another account id must be ignored.
        bob.MultiCastChatRequest("/invite:" + (ann + 1) + ":" + room.name + ":1");   // to someone else
        Play.Do("wait 0.5");
        Assert.False(Shown(Invitation));
        bob.MultiCastChatRequest("/invite:" + ann + ":" + room.name + ":1");
        Play.Do("wait 0.5");
        Assert.Equal("Bob INVITED YOU TO PLAY A NEW GAME.", Text(Invitation + "Text"));
        // ACCEPT sits on Button0 and REJECT on Button1.
        Assert.Equal(new[] { "ACCEPT", "REJECT" }, new[] { "Button0", "Button1" }.Select(b => Text(Invitation + b + "/Text")));
        // The invitation line must not reach the chat box.
        Assert.Equal("", Text(Lobby + "Chat/Messages"));   // the invite is no chat line
        Play.Do("click " + Invitation + "Button1", "wait 1");
        Assert.False(Shown(Invitation));
        // Rejecting closes the dialog and joins no room.
        Assert.Null(PhotonNetwork.room);

        // Not while a game is being set up; closing the dialog goes back to NEW GAME, which shows it.
        Play.Do("click " + Lobby + "CreateGame", "wait 1");
        bob.MultiCastChatRequest("/invite:" + ann + ":" + room.name + ":1");
        Play.Do("wait 0.5");
        // While the create-game dialog is open, the invitation is held back and not shown.
        Assert.False(Shown(Invitation));
        Play.Do("click MenuCanvas/CreateGameDialog(Clone)/Close", "wait 1");
        Play.Do("click " + Invitation + "Button0", "wait 1");
        // Accepting the held invitation joins its room.
        Assert.Equal(room.name, PhotonNetwork.room.name);
    }
}
