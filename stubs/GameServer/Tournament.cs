// Stand-in for the game's server: a tournament from the data, its rooms and their participants (players and bots).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class Tournament
	{
		public JsonNode Data;
		public long CategoryId;
		public string Category;
		public DateTime LockOut;
		public DateTime Complete;
		public bool Finished;
		public readonly List<Room> Rooms = new List<Room>();

		// TournamentStatus: Open 1, LockedOut 2, Ended 4.
		public int Status(DateTime now)
		{
			return now >= Complete ? 4 : now >= LockOut ? 2 : 1;
		}
	}

	public class Room
	{
		public long Id;
		public Tournament Tournament;
		public readonly List<Participant> Participants = new List<Participant>();

		public List<Participant> Ranked()
		{
			return Participants.OrderByDescending(p => p.Score).ToList();
		}

		public int Rank(Participant participant)
		{
			return Ranked().IndexOf(participant) + 1;
		}

		public Participant Find(long userId)
		{
			return Participants.Find(p => p.UserId == userId);
		}
	}

	public class Participant
	{
		public long UserId;
		public string Name;
		public bool Bot;
		public bool Facebook;
		public long Credits;
		public long Score;
		public bool Entered;
		public long AlertId;
		public long WonPrize;
	}
}
