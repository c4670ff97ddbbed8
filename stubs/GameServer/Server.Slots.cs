// Stand-in for the game's server: slot spins, the slot bonus wheels, and the player's XP, levels and machine levels.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		// A spin moves the balance by won less bet; the bet is also the XP gained, overall and on the machine.
		private JsonObject Spin(UserState user, NameValueCollection query)
		{
			JsonNode machine = Machine("Id", Arg(query, "slotMachineId"));
			if (machine == null || IsLocked(user, machine))
				return Fail(BadRequest, "Unknown or locked slotMachineId");
			long won = Arg(query, "wonAmount"), bet = Arg(query, "betAmount");
			if (bet > user.Chips)
				return Fail(NotEnoughChips, "Not enough chips");
			long machineId = Num(machine, "Id"), oldGameLevel = GameLevel(user, machine);
			user.Chips += won - bet + TakeWheels(user, machineId, bet);
			user.MachineXp[machineId] = MachineXp(user, machineId) + bet;
			long goldBonus = (GameLevel(user, machine) - oldGameLevel) * Num(machine, "GameLevelGoldBonus");
			user.Gold += goldBonus;
			JsonObject levelUp = AddXp(user, bet);
			return Ok(SpinData("SpinResult", user, machine, goldBonus, levelUp));
		}

		private JsonObject SpinData(string type, UserState user, JsonNode machine, long goldBonus, JsonObject levelUp)
		{
			return new JsonObject { ["__type"] = type, ["ResultStatus"] = Success, ["ValuableItem"] = Wallet(user), ["UserAppProgressData"] = AppProgress(user),
				["UserInGameProgressData"] = GameProgress(user, machine, goldBonus), ["LevelUpAlert"] = levelUp };
		}

		// One item drawn per wheel list. Amounts are bets, multiplier items multiply their sum, as the client's
		// wheels count them; the request has no bet, so the draw is paid with the next spin heard on the machine.
		private JsonObject SlotWheelSpinAndCollect(UserState user, NameValueCollection query)
		{
			long wheelId = Arg(query, "slotWheelId");
			JsonNode machine = machines.FirstOrDefault(m => m["BonusesData"]?["BonusWheelsData"] != null && Num(m["BonusesData"]["BonusWheelsData"], "ID") == wheelId);
			if (machine == null)
				return Fail(BadRequest, "Unknown slotWheelId");
			JsonArray selected = new JsonArray();
			double sum = 0, multiplier = 0;
			long machineId = Num(machine, "Id");
			foreach (JsonNode list in machine["BonusesData"]["BonusWheelsData"]["Data"].AsArray())
			{
				JsonNode item = Draw(list["WheelItems"].AsArray());
				if (Num(item, "WheelType") == 4)
					multiplier += Dbl(item, "Amount");
				else
					sum += Dbl(item, "Amount");
				selected.Add(item.DeepClone());
			}
			user.WheelBets[machineId] = user.WheelBets.GetValueOrDefault(machineId) + sum * (multiplier == 0 ? 1 : multiplier);
			return Ok(new JsonObject { ["SelectedItems"] = selected });
		}

		// The coins of the wheels drawn since the machine's last spin, at this spin's bet; a free-spins total
		// comes with no bet and already holds them.
		private static long TakeWheels(UserState user, long machineId, long bet)
		{
			double bets;
			user.WheelBets.Remove(machineId, out bets);
			return (long)System.Math.Round(bets * bet);
		}

		private JsonNode Machine(string key, long value)
		{
			return machines.FirstOrDefault(m => Num(m, key) == value);
		}

		private static bool IsLocked(UserState user, JsonNode machine)
		{
			return machine["Locked"].GetValue<bool>() && !user.UnlockedMachines.Contains(Num(machine, "Id"));
		}

		private static long MachineXp(UserState user, long machineId)
		{
			long xp;
			user.MachineXp.TryGetValue(machineId, out xp);
			return xp;
		}

		private static long GameLevel(UserState user, JsonNode machine)
		{
			return 1 + MachineXp(user, Num(machine, "Id")) / Num(machine, "GameLevelXP");
		}

		private static JsonObject GameProgress(UserState user, JsonNode machine, long goldBonus)
		{
			long step = Num(machine, "GameLevelXP");
			return new JsonObject { ["GameLevelNumber"] = GameLevel(user, machine),
				["GameLevelProgressPercent"] = MachineXp(user, Num(machine, "Id")) % step * 100 / step, ["GoldBonus"] = goldBonus };
		}

		// The highest level whose FromXP the XP has reached (levels.json is in order).
		private JsonNode LevelOf(long xp)
		{
			return levels.LastOrDefault(level => xp >= Num(level, "FromXP")) ?? levels[0];
		}

		private JsonObject AppProgress(UserState user)
		{
			JsonNode level = LevelOf(user.Xp);
			long from = Num(level, "FromXP"), to = Num(level, "UpToXP");
			return new JsonObject { ["LevelNumber"] = Num(level, "Number"), ["LevelProgressPercent"] = System.Math.Min(100, (user.Xp - from) * 100 / (to - from)) };
		}

		// Adds XP; on reaching new levels credits their LevelUpBonus and answers the LevelUpAlert (else null).
		private JsonObject AddXp(UserState user, long xp)
		{
			long oldLevel = Num(LevelOf(user.Xp), "Number");
			user.Xp += xp;
			JsonNode level = LevelOf(user.Xp);
			if (Num(level, "Number") == oldLevel)
				return null;
			long chips = 0, gold = 0, spins = 0;
			foreach (JsonNode reached in levels.Where(l => Num(l, "Number") > oldLevel && Num(l, "Number") <= Num(level, "Number")))
			{
				chips += Num(reached["LevelUpBonus"], "Chips");
				gold += Num(reached["LevelUpBonus"], "Gold");
				spins += Num(reached["LevelUpBonus"], "Spins");
			}
			user.Chips += chips;
			user.Gold += gold;
			user.Spins += spins;
			JsonNode next = levels.FirstOrDefault(l => Num(l, "Number") == Num(level, "Number") + 1);
			return new JsonObject { ["ID"] = NextId(), ["Bonus"] = Wallet(chips, gold, spins), ["CurrentMultiplier"] = Num(level, "WheelMultiplier"),
				["LevelNumber"] = Num(level, "Number"), ["MaxBet"] = MaxBet(level),
				["NextMaxBetDescription"] = next == null ? "" : "Max bet " + MaxBet(next) + " at " + Str(next, "Name"),
				["NextMultiplierDescription"] = next == null ? "" : "Wheel x" + Num(next, "WheelMultiplier") + " at " + Str(next, "Name") };
		}

		private static long MaxBet(JsonNode level)
		{
			return Str(level, "BetSteps").Split(',').Max(step => long.Parse(step));
		}
	}
}
