/*
 * Drives a logged-in guest through the lobby's tournament panel, the join popup, a tournament slot
 * room and the end-of-tournament popups, and checks each screen against the state held by the
 * in-process game server. Each test opens its own GameRun, and the helpers always poll with Until
 * rather than wait a fixed time, so they hold no state between tests. Row, Join and BackToLobby
 * chain into the usual path: find a row, join, then return so that the panel can be opened again.
 * The last test parses a hand-built reply with no running game.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TournamentTests
{
	/// <summary>
	/// Tournament ids kept as long for the server calls; rows are matched on their ToString text,
	/// because the client holds tournamentID as a string.
	/// </summary>
	private const long BarsCup = 2001, FeverSprint = 2002, WolfNight = 2003;

	// Opens the lobby's tournament panel (the button toggles it) and gives the row of that tournament once the list is in.
	internal static AllTournamentLine Row(GameRun game, long tournamentId)
	{
		// The lobby button toggles the panel, so it is pressed only when the panel is shut;
		// pressing it while open would close it.
		if (!Object.FindObjectOfType<TournamentViewController>().isOpen) {
			game.Send("LobbySceneController", "TournamentButtonPressed");
		}
		AllTournamentLine row = null;
		// The row is assigned inside the predicate, so the value returned is the one found on the
		// poll that ended the wait.
		game.Until(() => (row = Player.ActiveComponents<AllTournamentLine>().Find(l => l.tournament != null && l.tournament.tournamentID == tournamentId.ToString())) != null);
		return row;
	}

	// Joins through the row's popup; the machine opens in tournament mode.
	internal static SlotEngineNGUI Join(GameRun game, long tournamentId)
	{
		// Messages are sent by GameObject name, so the row's own name picks that one row's join
		// button.
		game.Send(Row(game, tournamentId).name, "JoinButtonPressed");
		game.Until(() => GameRun.Exists("PopupTournamentJoin(Clone)"));
		game.Send("PopupTournamentJoin(Clone)", "JoinButtonPressed");
		// The total score box exists only in tournament mode, so it marks that the machine has
		// finished opening as a tournament.
		game.Until(() => GameRun.Label("tournamentTotalScoreBox") != null);
		return Object.FindObjectOfType<SlotEngineNGUI>();
	}

	private static void BackToLobby(GameRun game)
	{
		game.Send("Slot", "BackToLobby");
		// The lobby controller's return shows that the scene change is done before the next lobby
		// message is sent.
		game.Until(() => GameRun.Exists("LobbySceneController"));
	}

	private static GameServer.UserState User(GameRun game)
	{
		// Maps the client's current user id text onto the server's user table; long.Parse throws
		// if that text is not numeric.
		return game.Server.Users[long.Parse(UserManager.Instance.currentUser.userId)];
	}

	[Fact]
	public void ThePanelListsAllTournamentsWithTheirCountdownsAndMineOnceJoined()
	{
		using (GameRun game = new GameRun()) {
			game.LoginAsGuest();
			AllTournamentLine wolfNight = Row(game, WolfNight);
			TournamentViewController panel = Object.FindObjectOfType<TournamentViewController>();
			game.Until(() => panel.isOpen && wolfNight.timeLeftLabel.text != null);
			// A callback that asks again for the list just fetched is served at once, with no error.
			int served = 0;
			// The served++ == 0 test lets only the first callback ask again, so a count of exactly
			// 2 right after the call means both callbacks ran before it returned.
			TournamentsManager.Instance.UpdateAllTournaments(ok => { if (served++ == 0) TournamentsManager.Instance.UpdateAllTournaments(again => served++); });
			Assert.Equal(2, served);
			// Closed from its button, the panel opens again from the lobby's.
			game.Send("tournamentViewController", "TournamentCloseButtonPressed");
			// One frame lets the close finish before the lobby button toggles the panel back open.
			Player.RunFor(1);
			game.Send("LobbySceneController", "TournamentButtonPressed");
			game.Until(() => panel.isOpen);

			Assert.Equal(3, Player.ActiveComponents<AllTournamentLine>().Count);
			Assert.Equal("100,000", wolfNight.entryCostLabel.text);
			Assert.Equal("800,000", wolfNight.totalPrizeLabel.text);
			// Only the hours and minutes prefix is checked, so the seconds spent getting here do
			// not fail the test.
			Assert.StartsWith("23:59:", wolfNight.timeLeftLabel.text);
			Assert.StartsWith("47:59:", wolfNight.completionCountdown.label.text);

			// Mine is empty until a join; asking again for the list already shown keeps it.
			game.Send("tournamentViewController", "MyTournamentButtonPressed");
			// The second press asks for the tab already shown; the empty list must survive it.
			game.Send("tournamentViewController", "MyTournamentButtonPressed");
			Player.RunFor(1);
			Assert.Empty(Player.ActiveComponents<MyTournamentLine>());
			Join(game, BarsCup);
			BackToLobby(game);
			game.Send("LobbySceneController", "TournamentButtonPressed");
			game.Send("tournamentViewController", "MyTournamentButtonPressed");
			game.Until(() => Player.ActiveComponents<MyTournamentLine>().Count == 1 && GameRun.Label("descriptionLabel") != null);

			Assert.Equal("now playing", GameRun.Label("descriptionLabel"));
			Assert.Equal("4th", Player.ActiveComponents<MyTournamentLine>()[0].rankLabel.text);
			// The rows shown again count down from the lockout time, not from when the list came.
			AllTournamentLine barsCup = Row(game, BarsCup);
			game.Until(() => barsCup.timeLeftLabel.text != null);
			// Only BarsCup has been joined, so the first server tournament holding a room is that
			// one.
			System.TimeSpan left = game.Server.Tournaments.First(t => t.Rooms.Count > 0).LockOut - System.DateTime.UtcNow;
			// The label shows whole seconds and is read after a poll, so the gap may fall a little
			// either way; for example, 23:58:40.7 left against a label of 23:58:40 gives 0.7.
			Assert.InRange((left - System.TimeSpan.Parse(barsCup.timeLeftLabel.text)).TotalSeconds, -1, 1.5);
		}
	}

	[Fact]
	public void JoiningTakesTheEntryCostAndSeatsThePlayerAndTooFewCoinsShowTheOutOfCoinsPopup()
	{
		using (GameRun game = new GameRun()) {
			game.LoginAsGuest();
			GameServer.UserState user = User(game);
			long chips = user.Chips;

			// This join is done by hand because Join waits for the tournament score box, which
			// never appears when the entry is refused.
			game.Send(Row(game, WolfNight).name, "JoinButtonPressed");
			game.Until(() => GameRun.Exists("PopupTournamentJoin(Clone)"));
			game.Send("PopupTournamentJoin(Clone)", "JoinButtonPressed");
			game.Until(() => GameRun.Exists("PopupDefault(Clone)") && !GameRun.Exists("PopupTournamentJoin(Clone)"));
			Assert.Equal(StringUtils.OutOfCoins.contentText, GameRun.Label("contentMessage"));
			// The refused entry must leave the server chips untouched.
			Assert.Equal(chips, user.Chips);
			Object.FindObjectOfType<NGUIPopup>().OnCancel();

			SlotEngineNGUI slot = Join(game, BarsCup);

			// The BarsCup entry cost of 1000 is taken from the server chips at the moment of
			// joining.
			Assert.Equal(chips - 1000, user.Chips);
			Assert.True(slot.isTournament);
			Assert.Equal(10000, slot.tournamentAvailableCredits);
			// The joining player is seated last, after the three others already in the room.
			Assert.Equal(user.Id.ToString(), slot.tournamentRoom.participants.Keys.Last());
			Assert.Equal(4, slot.tournamentRoom.participants.Count);
			TournamentInProgressCountResult inProgress = null;
			// A direct server call, made outside the panel, confirms that the server now counts
			// one tournament in progress for this user.
			Connection.Instance.GetTournamentInProgressCount(www => inProgress = new TournamentInProgressCountResult(www.text), null, UserManager.Instance.currentUser.appToken, UserManager.Instance.currentUser.userId);
			game.Until(() => inProgress != null);
			Assert.True(inProgress.isValid);
			Assert.Equal(1, inProgress.tournamentsCount);
		}
	}

	[Fact]
	public void APlayedRoomCountsCreditsScoreAndRanksUntilItsTimeEndsAndReturnsToTheLobby()
	{
		using (GameRun game = new GameRun()) {
			game.LoginAsGuest();
			Join(game, BarsCup);
			BackToLobby(game);
			game.Server.EndTournamentIn(BarsCup, 10);
			// The local end time is taken right after the server call, so the later sleep reaches
			// the end a little after the server does.
			System.DateTime end = System.DateTime.Now.AddSeconds(10);
			game.Send("LobbySceneController", "TournamentButtonPressed");
			game.Send("tournamentViewController", "MyTournamentButtonPressed");
			game.Until(() => Player.ActiveComponents<MyTournamentLine>().Count == 1);
			game.Send("MyTournamentLine", "NowPlayingPressed");
			game.Until(() => GameRun.Label("tournamentTotalScoreBox") != null);
			SlotEngineNGUI slot = Object.FindObjectOfType<SlotEngineNGUI>();
			GameServer.Room room = game.Server.Tournaments.First(t => t.Rooms.Count > 0).Rooms[0];
			GameServer.Participant me = room.Find(User(game).Id);

			game.Send("Slot", "Spin");
			// The wait ends only when the spin is done and the box shows the server's score, so
			// the checks below see settled values.
			game.Until(() => !slot.isSpinning && !slot.waitingForSpinResults && GameRun.Label("tournamentTotalScoreBox") == StringUtils.FormatNumberToString(me.Score));
			Assert.Equal(me.Credits, slot.tournamentAvailableCredits);
			// Room credits start at 10000; for example, a total bet of 500 with a win of 200
			// leaves 9700.
			Assert.Equal(10000 - slot.tournamentTotalBet + slot.totalWin, me.Credits);
			RoomLeaderboardEntry mine = Object.FindObjectOfType<TournamentLeaderboardController>().participantsLeaderboardEntries[me.UserId.ToString()];
			Assert.Equal(Utilities.FormatNumberMBK((ulong)me.Score), mine.scoreLabel.text);
			Assert.Equal(room.Rank(me).ToString(), mine.rankLabel.text);

			// The time runs out: the popup shows the score, a spin now does nothing, and its OK goes to the lobby.
			System.Threading.Thread.Sleep(System.TimeSpan.FromTicks(System.Math.Max(0, (end - System.DateTime.Now).Ticks)));
			game.Until(() => GameRun.Exists("PopupTournamentCompleted(Clone)"));
			// Credits are read before the late spin, so the check at the end shows that the spin
			// cost nothing.
			long credits = me.Credits;
			game.Send("Slot", "Spin");
			Assert.False(slot.isSpinning);
			Assert.Equal(StringUtils.FormatNumberToString(me.Score), Object.FindObjectOfType<TournamentCompletedPopupController>().scoreLabel.text);
			Object.FindObjectOfType<NGUIPopup>().OnConfim();
			game.Until(() => GameRun.Label("coinsLabel") != null);
			Assert.Equal(credits, me.Credits);
		}
	}

	[Fact]
	public void AnEndedRoomShowsItsWinnersFromTheResultsButtonAndFromTheEndedAlert()
	{
		using (GameRun game = new GameRun()) {
			game.LoginAsGuest();
			Join(game, BarsCup);
			// Ending the tournament before going back means the My list shows it with its results
			// button enabled.
			game.Server.EndTournamentIn(BarsCup, 0);
			BackToLobby(game);
			game.Send("LobbySceneController", "TournamentButtonPressed");
			game.Send("tournamentViewController", "MyTournamentButtonPressed");
			game.Until(() => Player.ActiveComponents<MyTournamentLine>().Count == 1);
			MyTournamentLine line = Player.ActiveComponents<MyTournamentLine>()[0];
			Assert.True(line.resultsButton.isEnabled);

			// A second press while the winners show adds no second popup.
			game.Send("MyTournamentLine", "ResultsButtonPressed");
			game.Send("MyTournamentLine", "ResultsButtonPressed");
			game.Until(() => Player.ActiveComponents<TournamentWinnersLine>().Count == 4);
			// An empty queue after the double press shows that the second press queued no second
			// popup.
			Assert.Empty(PopupManager.Instance.popupQueue);
			// Rank labels sort as text, which matches rank order here because every rank is a
			// single digit.
			Assert.Equal(new[] { "Ann 30,000", "Bob 15,000", "Cid 5,000", "ME 0" }, Player.ActiveComponents<TournamentWinnersLine>().OrderBy(w => w.rankLabel.text).Select(w => w.nameLabel.text + " " + w.prizeLabel.text));
			PopupManager.Instance.CloseAllAndCleanQueue();

			// A fresh login must raise the ended alert for the room that was left unseen.
			game.Restart();
			game.LoginAsGuest();
			game.Until(() => GameRun.Exists("PopupTournamentEnded(Clone)"));
			Assert.Equal("4th", GameRun.Label("rankLabel"));
			// Its results button queues the winners, and the popup closes once the server accepts its alert.
			game.Send("PopupTournamentEnded(Clone)", "ShowTournamentResults");
			game.Send("PopupTournamentEnded(Clone)", "OnConfim");
			game.Until(() => Player.ActiveComponents<TournamentWinnersLine>().Count == 4);
			// The alert is counted as accepted on the server once OnConfim has gone through.
			Assert.True(User(game).Alerts.Single().Accepted);
			Assert.Equal("ME", Player.ActiveComponents<TournamentWinnersLine>().Find(w => w.rankLabel.text == "4").nameLabel.text);
		}
	}

	[Fact]
	public void TwoRowsPressedBeforeTheEnterReplyOpenTheFirstRowsMachineWithItsRoom()
	{
		using (GameRun game = new GameRun()) {
			game.LoginAsGuest();
			Join(game, BarsCup);
			BackToLobby(game);
			Join(game, FeverSprint);
			BackToLobby(game);
			game.Send("LobbySceneController", "TournamentButtonPressed");
			game.Send("tournamentViewController", "MyTournamentButtonPressed");
			game.Until(() => Player.ActiveComponents<MyTournamentLine>().Count == 2);
			MyTournament first = Player.ActiveComponents<MyTournamentLine>()[0].myTournament;

			// Both presses are sent before the enter reply can arrive, so the second one lands
			// while the first is still pending.
			game.Send(Player.ActiveComponents<MyTournamentLine>()[0].name, "NowPlayingPressed");
			game.Send(Player.ActiveComponents<MyTournamentLine>()[1].name, "NowPlayingPressed");
			game.Until(() => GameRun.Label("tournamentTotalScoreBox") != null);
			Assert.Equal(first.roomID, Object.FindObjectOfType<SlotEngineNGUI>().tournamentRoom.roomData.roomID);
			Assert.Equal(first.gameTypeID, SlotSelectionController.Instance.selectedMachineType);
		}
	}

	[Fact]
	public void APrizePoolPastAFloatsRangeAndAnAccentedNameShowAsTheServerSentThem()
	{
		using (GameRun game = new GameRun()) {
			game.LoginAsGuest();
			SlotEngineNGUI slot = Join(game, FeverSprint);
			// 20005001 is above 2^24 and odd, so a float cannot hold it exactly; the exact value
			// shows that the pool is kept as an integer.
			Assert.Equal(20005001, slot.tournamentRoom.prizePool);
			Assert.Equal("20,005,001", GameRun.Label("prizePoolLabel"));

			game.Server.EndTournamentIn(FeverSprint, 0);
			BackToLobby(game);
			game.Send("LobbySceneController", "TournamentButtonPressed");
			game.Send("tournamentViewController", "MyTournamentButtonPressed");
			game.Until(() => Player.ActiveComponents<MyTournamentLine>().Count == 1);
			game.Send("MyTournamentLine", "ResultsButtonPressed");
			game.Until(() => Player.ActiveComponents<TournamentWinnersLine>().Count == 3);
			Assert.Equal(20005001, Object.FindObjectOfType<TournamentWinnersPopupController>().tournamentResults.prizePool);
			// The prize and the accented name must match the server's values character for
			// character.
			Assert.Equal(new[] { "Zoë 20,000,001", "Eli 5,000", "ME 0" }, Player.ActiveComponents<TournamentWinnersLine>().OrderBy(w => w.rankLabel.text).Select(w => w.nameLabel.text + " " + w.prizeLabel.text));
		}
	}

	[Fact]
	public void MyTournamentsWhoseIdsJoinToTheSameTextAreBothKept()
	{
		string mine = "{{\"TournamentID\":{0},\"RoomID\":{1},\"TournamentStatus\":1,\"CompletionTime\":\"2030-01-01T00:00:00Z\",\"MillisToCompleteTime\":0,\"GameLevelID\":1,\"GameTypeID\":9,\"Name\":\"Cup\",\"AvailableCredits\":0,\"Rank\":1}}";
		// Tournament 12 with room 3 and tournament 1 with room 23 both join to the text 123, so a
		// key built by plain joining would merge them.
		GetMyTournamentsResult result = new GetMyTournamentsResult("{\"Status\":1,\"Error\":null,\"Data\":{\"Tournaments\":[" + string.Format(mine, 12, 3) + "," + string.Format(mine, 1, 23) + "]}}");
		Assert.True(result.isValid);
		Assert.Equal(2, result.userTournamentsDictionary.Count);
	}
}
