// Stand-in for the game's server: tournaments, their rooms with seeded bots, joining, entering, spins, results and prizes.
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		// JoinTournamentStatus and EnterTournamentStatus numbers as the client's enums; TournamentPlayResultStatus OK is 1.
		private const int JoinOk = 1, JoinNotEnoughCash = 2, JoinLocked = 3, JoinAlreadyJoined = 4, EnterOk = 1, EnterEnded = 3;
		private const int PlayOk = 1, PlayNotEnoughCredits = 2, PlayEnded = 3;

		private JsonObject GetAllTournaments(UserState user, NameValueCollection query)
		{
			JsonArray categories = new JsonArray();
			foreach (IGrouping<long, Tournament> category in tournaments.GroupBy(t => t.CategoryId))
			{
				JsonArray list = new JsonArray();
				foreach (Tournament t in category)
				{
					JsonNode d = t.Data;
					list.Add(new JsonObject { ["ID"] = Num(d, "ID"), ["TournamentStatus"] = t.Status(DateTime.UtcNow),
						["MillisToCompleteTime"] = MillisUntil(t.Complete), ["MillisToLockOutTime"] = MillisUntil(t.LockOut),
						["CompletionTime"] = Date(t.Complete), ["LockOutTime"] = Date(t.LockOut), ["EntryCost"] = Num(d, "EntryCost"),
						["GameLevelID"] = Num(d, "GameLevelID"), ["GameTypeID"] = Num(d, "GameTypeID"), ["MaxPlayers"] = Num(d, "MaxPlayers"),
						["Rules"] = d["Rules"].DeepClone(), ["SettingsName"] = Str(d, "SettingsName"), ["TotalPrizes"] = Prizes(t), ["Winnings"] = d["Winnings"].DeepClone() });
				}
				categories.Add(new JsonObject { ["ID"] = category.Key, ["Name"] = category.First().Category, ["Tournaments"] = list });
			}
			return Ok(new JsonObject { ["Categories"] = categories });
		}

		private JsonObject GetMyTournaments(UserState user, NameValueCollection query)
		{
			return Ok(new JsonObject { ["Tournaments"] = new JsonArray(MyRooms(user).Select(room => (JsonNode)RoomData(room, room.Find(user.Id))).ToArray()) });
		}

		private JsonObject GetInProgressCount(UserState user, NameValueCollection query)
		{
			return Ok(new JsonObject { ["TournamentsCount"] = InProgress(user) });
		}

		// Checks in order: already in a room, past the lockout, too few chips; then takes the entry cost and seats the
		// player in the first room with a free seat, or a new room with the tournament's bots.
		private JsonObject JoinTournament(UserState user, NameValueCollection query)
		{
			Tournament t = tournaments.Find(x => Num(x.Data, "ID") == Arg(query, "tournamentID"));
			if (t == null)
				return Fail(BadRequest, "Unknown tournamentID");
			long entryCost = Num(t.Data, "EntryCost"), startupCredit = Num(t.Data, "StartupCredit");
			int status = t.Rooms.Any(r => r.Find(user.Id) != null) ? JoinAlreadyJoined
				: t.Status(DateTime.UtcNow) != 1 ? JoinLocked
				: user.Chips < entryCost ? JoinNotEnoughCash : JoinOk;
			JsonObject result = new JsonObject { ["CashBalance"] = user.Chips, ["StartupCredit"] = startupCredit, ["JoinTournamentStatus"] = status, ["ShareToken"] = "" };
			if (status != JoinOk)
				return Ok(result);
			user.Chips -= entryCost;
			Room room = t.Rooms.Find(r => r.Participants.Count < Num(t.Data, "MaxPlayers"));
			if (room == null)
			{
				room = new Room { Id = NextId(), Tournament = t };
				foreach (JsonNode bot in t.Data["Bots"].AsArray())
					room.Participants.Add(new Participant { UserId = NextId(), Name = Str(bot, "Name"), Bot = true, Score = Num(bot, "Score") });
				t.Rooms.Add(room);
			}
			room.Participants.Add(new Participant { UserId = user.Id, Name = user.Name, Facebook = user.FacebookToken != null, Credits = startupCredit });
			result["CashBalance"] = user.Chips;
			result["Room"] = RoomJson(room, user);
			return Ok(result);
		}

		private JsonObject EnterTournament(UserState user, NameValueCollection query)
		{
			Room room = FindRoom(Arg(query, "roomid"));
			Participant me = room == null ? null : room.Find(user.Id);
			if (me == null)
				return Fail(BadRequest, "Not a participant of this roomid");
			if (room.Tournament.Finished)
				return Ok(new JsonObject { ["CashBalance"] = user.Chips, ["EnterTournamentStatus"] = EnterEnded });
			me.Entered = true;
			return Ok(new JsonObject { ["CashBalance"] = user.Chips, ["EnterTournamentStatus"] = EnterOk, ["Room"] = RoomJson(room, user) });
		}

		private JsonObject GetTournamentResult(UserState user, NameValueCollection query)
		{
			Room room = FindRoom(Arg(query, "roomid"));
			if (room == null)
				return Fail(BadRequest, "Unknown roomid");
			return Ok(new JsonObject { ["Results"] = new JsonObject { ["PrizePool"] = Prizes(room.Tournament), ["RoomID"] = room.Id,
				["TournamentStatus"] = room.Tournament.Status(DateTime.UtcNow), ["TournamentID"] = Num(room.Tournament.Data, "ID"), ["Participants"] = Participants(room) } });
		}

		// A tournament spin moves the room credits by won less bet and adds the win to the score; the wallet stays.
		private JsonObject TournamentSpin(UserState user, NameValueCollection query)
		{
			Room room = FindRoom(Arg(query, "roomid"));
			Participant me = room == null ? null : room.Find(user.Id);
			if (me == null)
				return Fail(BadRequest, "Not a participant of this roomid");
			long won = Arg(query, "wonAmount"), bet = Arg(query, "betAmount");
			JsonNode machine = Machine("MachineType", Num(room.Tournament.Data, "GameTypeID"));
			// Wheels drawn in the room are paid at its conversion rate, as the client shows them.
			long wheels = (long)Math.Round(TakeWheels(user, Num(machine, "Id"), bet) * Rate(room.Tournament));
			int play = room.Tournament.Finished ? PlayEnded : bet > me.Credits ? PlayNotEnoughCredits : PlayOk;
			if (play == PlayOk)
			{
				me.Credits += won - bet + wheels;
				me.Score += won;
			}
			JsonObject data = SpinData("SpinResultTournament", user, machine, 0, null);
			data["Credits"] = me.Credits;
			data["TournamentPlayResultStatus"] = play;
			data["TotalScore"] = me.Score;
			data["Win"] = play == PlayOk ? won : 0;
			data["ParticipantsRanking"] = new JsonArray(room.Ranked().Select(p => (JsonNode)new JsonObject { ["Avatar"] = Avatar(p.UserId, p.Name, p.Facebook),
				["TotalScore"] = p.Score, ["Rank"] = room.Rank(p) }).ToArray());
			return Ok(data);
		}

		// Test hook: the tournament with this ID ends after the given seconds, and locks out by then.
		public void EndTournamentIn(long id, double seconds)
		{
			lock (gate)
			{
				Tournament t = tournaments.Find(x => Num(x.Data, "ID") == id);
				t.Complete = DateTime.UtcNow.AddSeconds(seconds);
				if (t.LockOut > t.Complete)
					t.LockOut = t.Complete;
			}
		}

		// When a tournament's time is up: prizes by rank, and an alert for each player (won with a prize, else ended).
		private void FinishTournaments()
		{
			foreach (Tournament t in tournaments.Where(x => !x.Finished && DateTime.UtcNow >= x.Complete))
			{
				t.Finished = true;
				JsonArray winnings = t.Data["Winnings"].AsArray();
				foreach (Room room in t.Rooms)
				{
					foreach (Participant p in room.Participants)
					{
						int rank = room.Rank(p);
						p.WonPrize = rank <= winnings.Count ? winnings[rank - 1].GetValue<long>() : 0;
						if (!p.Bot)
							p.AlertId = AddAlert(users[p.UserId], p.WonPrize > 0 ? 1 : 2, (int)Num(t.Data, "GameTypeID"), rank, room.Id, Str(t.Data, "Name"), p.WonPrize, 0).Id;
					}
				}
			}
		}

		// A tournament's conversion rate of wins into room credits: 1 unless its data give one.
		private static double Rate(Tournament t)
		{
			return t.Data["ConversionRate"] == null ? 1 : Dbl(t.Data, "ConversionRate");
		}

		private JsonObject RoomJson(Room room, UserState user)
		{
			Tournament t = room.Tournament;
			return new JsonObject { ["ConversionRate"] = Rate(t), ["EntryCost"] = Num(t.Data, "EntryCost"), ["GameCategoryName"] = t.Category,
				["InProgressTournamentsCount"] = InProgress(user), ["PrizePool"] = Prizes(t), ["MaxPlayers"] = Num(t.Data, "MaxPlayers"),
				["Data"] = RoomData(room, room.Find(user.Id)), ["Participants"] = Participants(room),
				["UserInGameProgressData"] = GameProgress(user, Machine("MachineType", Num(t.Data, "GameTypeID")), 0) };
		}

		// The player's row of a room: a "my tournaments" line, and the Data of a room.
		private JsonObject RoomData(Room room, Participant me)
		{
			Tournament t = room.Tournament;
			int status = t.Status(DateTime.UtcNow) == 4 ? 4 : me.Entered ? t.Status(DateTime.UtcNow) : 3;
			return new JsonObject { ["TournamentID"] = Num(t.Data, "ID"), ["RoomID"] = room.Id, ["TournamentStatus"] = status,
				["CompletionTime"] = Date(t.Complete), ["MillisToCompleteTime"] = MillisUntil(t.Complete), ["GameLevelID"] = Num(t.Data, "GameLevelID"),
				["GameTypeID"] = Num(t.Data, "GameTypeID"), ["Name"] = Str(t.Data, "Name"), ["AvailableCredits"] = me.Credits, ["Rank"] = room.Rank(me) };
		}

		private JsonArray Participants(Room room)
		{
			int paid = room.Tournament.Data["Winnings"].AsArray().Count;
			return new JsonArray(room.Ranked().Select(p => (JsonNode)new JsonObject { ["AlertID"] = p.AlertId, ["Avatar"] = Avatar(p.UserId, p.Name, p.Facebook),
				["Credits"] = p.Credits, ["IsWinning"] = room.Rank(p) <= paid, ["TotalScore"] = p.Score, ["Rank"] = room.Rank(p), ["WonPrize"] = p.WonPrize }).ToArray());
		}

		private Room FindRoom(long id)
		{
			return tournaments.SelectMany(t => t.Rooms).FirstOrDefault(r => r.Id == id);
		}

		private System.Collections.Generic.IEnumerable<Room> MyRooms(UserState user)
		{
			return tournaments.SelectMany(t => t.Rooms).Where(r => r.Find(user.Id) != null);
		}

		private int InProgress(UserState user)
		{
			return MyRooms(user).Count(r => !r.Tournament.Finished);
		}

		private static long Prizes(Tournament t)
		{
			return t.Data["Winnings"].AsArray().Sum(w => w.GetValue<long>());
		}
	}
}
