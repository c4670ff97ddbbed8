// Stand-in for the game's server: what the server keeps per player (wallet, XP, unlocked machines, alerts).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public class UserState
	{
		public long Id;
		public string Name;
		public string AppToken;
		public string AnonymousToken;
		public string FacebookToken;
		public long Chips;
		public long Gold;
		public long Spins;
		public long Xp;
		public DateTime NextFreeSpin;
		public readonly HashSet<long> UnlockedMachines = new HashSet<long>();
		public readonly Dictionary<long, long> MachineXp = new Dictionary<long, long>();
		// Per machine, the bets that the wheels drawn since its last spin pay.
		public readonly Dictionary<long, double> WheelBets = new Dictionary<long, double>();
		public readonly List<AlertState> Alerts = new List<AlertState>();
	}

	// Key is the client's AlertType: 1 TournamentWon, 2 TournamentEnded, 3 UserNewGameLevel.
	public class AlertState
	{
		public long Id;
		public int Key;
		public int GameTypeID;
		public int Rank;
		public long RoomId;
		public string TournamentName;
		public long Prize;
		public long Experience;
		public bool Accepted;
	}
}
