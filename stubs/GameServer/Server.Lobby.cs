// Stand-in for the game's server: sign-in, the player's profile, levels, lobby wheel, paywalls, machines, payments and alerts.
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json.Nodes;
using Unibill;

namespace GameServer
{
	public partial class Server
	{
		private JsonObject AuthenticateAnonymousUser(NameValueCollection query)
		{
			string token = query["AnonymousToken"];
			UserState user = users.Values.FirstOrDefault(u => !string.IsNullOrEmpty(token) && u.AnonymousToken == token);
			if (user == null)
			{
				user = NewUser("Guest");
				user.AnonymousToken = "anon" + Guid.NewGuid().ToString("N");
			}
			return Ok(new JsonObject { ["__type"] = "AnonymousUser", ["AnonymousToken"] = user.AnonymousToken, ["AppToken"] = user.AppToken, ["UserId"] = user.Id, ["Verified"] = true });
		}

		private JsonObject AuthenticateFacebookUser(NameValueCollection query)
		{
			string token = query["userToken"];
			if (string.IsNullOrEmpty(token))
				return Fail(Unauthorized, "Missing userToken");
			UserState user = users.Values.FirstOrDefault(u => u.FacebookToken == token);
			if (user == null)
			{
				user = NewUser("Player");
				user.FacebookToken = token;
			}
			return Ok(new JsonObject { ["__type"] = "FacebookUser", ["FacebookUserId"] = "fb" + user.Id, ["AppToken"] = user.AppToken, ["UserId"] = user.Id, ["Verified"] = true });
		}

		private UserState NewUser(string name)
		{
			JsonNode start = init["StartWallet"];
			UserState user = new UserState { Id = NextId(), AppToken = Guid.NewGuid().ToString("N"), NextFreeSpin = DateTime.UtcNow,
				Chips = Num(start, "Chips"), Gold = NewUserGold ?? Num(start, "Gold"), Spins = Num(start, "Spins") };
			user.Name = name + " " + user.Id;
			users.Add(user.Id, user);
			if (NewUserAlert.HasValue)
				SeedAlert(user.Id, NewUserAlert.Value.Key, NewUserAlert.Value.Prize);
			return user;
		}

		// A client older than the minimum version is told to update.
		private JsonObject GetInitData(NameValueCollection query)
		{
			bool forceUpdate = Version.Parse(query["version"]) < Version.Parse(MinVersion ?? Str(init, "MinVersion"));
			return Ok(new JsonObject { ["ForceUpdate"] = forceUpdate, ["ResendFailedCalls"] = false, ["IsDownToMaintenance"] = false,
				["MaxRetriesForDynamicLoading"] = Num(init, "MaxRetriesForDynamicLoading"), ["SupportAddress"] = Str(init, "SupportAddress") });
		}

		private JsonObject GetPlayingUserInfo(UserState user, NameValueCollection query)
		{
			return Ok(new JsonObject { ["Avatar"] = Avatar(user), ["PaywallMetaData"] = init["PaywallMetaData"].DeepClone(), ["Wallet"] = Wallet(user),
				["UserAppProgressData"] = AppProgress(user), ["WelcomeBonusChips"] = Num(init, "WelcomeBonusChips"),
				["AdsDetails"] = init["AdsDetails"].DeepClone(), ["Alerts"] = Alerts(user, 0) });
		}

		private JsonObject GetProfile(UserState user, NameValueCollection query)
		{
			JsonArray games = new JsonArray();
			foreach (JsonNode machine in machines)
			{
				games.Add(new JsonObject { ["DecorationURL"] = null, ["GameTypeID"] = Num(machine, "MachineType"),
					["IsLocked"] = IsLocked(user, machine), ["LevelNumber"] = GameLevel(user, machine) });
			}
			return Ok(new JsonObject { ["Wallet"] = Wallet(user), ["Avatar"] = Avatar(user), ["LevelNumber"] = Num(LevelOf(user.Xp), "Number"), ["GamesData"] = games });
		}

		// The reward of a watched video.
		private JsonObject CollectReward(UserState user, NameValueCollection query)
		{
			user.Chips += Num(init, "VideoRewardChips");
			return Ok(Wallet(user));
		}

		private JsonObject GetLevelExperience(UserState user, NameValueCollection query)
		{
			return Ok(new JsonObject { ["Levels"] = new JsonArray(levels.Select(level => (JsonNode)Without(level, "LevelUpBonus")).ToArray()) });
		}

		private JsonObject GetWheelItems(UserState user, NameValueCollection query)
		{
			JsonArray items = new JsonArray(wheel["BonusWheelItems"].AsArray().Select(item => (JsonNode)Without(item, "Weight", "SpecialMultiplier")).ToArray());
			return Ok(new JsonObject { ["ID"] = Num(wheel, "ID"), ["PeriodicBonusInMilisecond"] = MillisUntil(user.NextFreeSpin), ["BonusWheelItems"] = items });
		}

		// The lobby wheel: a spin is due every PeriodicBonusInMilisecond (the client grants it when its countdown ends);
		// the spin takes one, draws an item by weight and pays its amount times the level's wheel multiplier.
		private JsonObject WheelSpinAndCollect(UserState user, NameValueCollection query)
		{
			if (Arg(query, "wheelId") != Num(wheel, "ID"))
				return Fail(BadRequest, "Unknown wheelId");
			if (DateTime.UtcNow >= user.NextFreeSpin)
			{
				user.Spins++;
				user.NextFreeSpin = DateTime.UtcNow.AddMilliseconds(Dbl(wheel, "PeriodicBonusInMilisecond"));
			}
			JsonObject result = new JsonObject { ["ResultStatus"] = NoSpins, ["MultipliedAmount"] = 0, ["Multiplier"] = 1, ["MultiplierDescription"] = null,
				["SpecialMultiplier"] = 1, ["TimeInMilisecondsUntilWheelFreeSpin"] = MillisUntil(user.NextFreeSpin) };
			if (user.Spins > 0)
			{
				user.Spins--;
				JsonNode item = Draw(wheel["BonusWheelItems"].AsArray());
				JsonNode level = LevelOf(user.Xp);
				long multiplier = Num(level, "WheelMultiplier"), special = item["SpecialMultiplier"] == null ? 1 : Num(item, "SpecialMultiplier");
				long amount = Num(item, "Amount") * multiplier * special;
				user.Chips += amount;
				result["ResultStatus"] = Success;
				result["MultipliedAmount"] = amount;
				result["Multiplier"] = multiplier;
				result["MultiplierDescription"] = Str(level, "Name") + " x" + multiplier;
				result["SpecialMultiplier"] = special;
				result["SelectedWheelItem"] = Without(item, "Weight", "SpecialMultiplier");
			}
			result["CurrentBalance"] = Wallet(user);
			return Ok(result);
		}

		private JsonNode Draw(JsonArray items)
		{
			Func<JsonNode, long> weight = item => item["Weight"] == null ? 1 : Num(item, "Weight");
			long draw = random.NextInt64(items.Sum(weight));
			foreach (JsonNode item in items)
			{
				draw -= weight(item);
				if (draw < 0)
					return item;
			}
			return items[items.Count - 1];
		}

		private JsonObject GetPaywalls(UserState user, NameValueCollection query)
		{
			JsonArray list = new JsonArray();
			foreach (JsonNode paywall in paywalls)
			{
				JsonObject copy = Without(paywall);
				copy["PromotionImage"] = Image(Str(paywall, "PromotionImage"));
				list.Add(copy);
			}
			return Ok(new JsonObject { ["Paywalls"] = list });
		}

		private JsonObject GetAllGamesData(UserState user, NameValueCollection query)
		{
			JsonArray betSteps = new JsonArray(levels.Select(level => (JsonNode)new JsonArray(Str(level, "BetSteps").Split(',').Select(step => (JsonNode)long.Parse(step)).ToArray())).ToArray());
			JsonArray list = new JsonArray();
			foreach (JsonNode machine in machines)
			{
				JsonObject copy = Without(machine, "Locked", "Config", "GameLevelXP", "GameLevelGoldBonus");
				copy["IsLockedForUser"] = IsLocked(user, machine);
				copy["UserInGameProgressData"] = GameProgress(user, machine, 0);
				copy["EncryptedConfig"] = encryptedConfigs[Str(machine, "Config")];
				copy["LevelBetSteps"] = betSteps.DeepClone();
				list.Add(copy);
			}
			JsonObject promotionsCopy = new JsonObject();
			foreach (string kind in new[] { "InfoPromotions", "SalesPromotions" })
			{
				JsonArray entries = new JsonArray();
				foreach (JsonNode promotion in promotions[kind].AsArray())
				{
					DateTime end = started.AddHours(Dbl(promotion, "Hours"));
					JsonObject copy = Without(promotion, "Hours", "Image");
					copy["EndDate"] = Date(end);
					copy["MSToEndTime"] = MillisUntil(end);
					copy["ImageURL"] = Image(Str(promotion, "Image"));
					entries.Add(copy);
				}
				promotionsCopy[kind] = entries;
			}
			return Ok(new JsonObject { ["SlotMachines"] = list, ["Promotions"] = promotionsCopy });
		}

		private JsonObject UnlockSlotMachine(UserState user, NameValueCollection query)
		{
			JsonNode machine = Machine("Id", Arg(query, "slotMachineId"));
			if (machine == null || !machine["CanBeUnlocked"].GetValue<bool>())
				return Fail(BadRequest, "Unknown slotMachineId or not for sale");
			if (IsLocked(user, machine))
			{
				if (user.Gold < Num(machine, "GoldPrice"))
					return Reply(NotEnoughGold, "Not enough gold", new JsonObject { ["ResultStatus"] = NotEnoughGold, ["ValuableItem"] = Wallet(user) });
				user.Gold -= Num(machine, "GoldPrice");
				user.UnlockedMachines.Add(Num(machine, "Id"));
			}
			return Ok(new JsonObject { ["ResultStatus"] = Success, ["ValuableItem"] = Wallet(user) });
		}

		// Credits a package only for a receipt the billing stand-in issued ("receipt:<transaction>:<product id>"), once.
		private JsonObject ValidatePayment(UserState user, NameValueCollection query)
		{
			string receipt = query["transactionReceipt"] ?? query["purchaseData"];
			if (receipt == null || !Unibiller.IssuedReceipts.Contains(receipt) || redeemedReceipts.Contains(receipt))
				return Fail(InvalidReceipt, "Receipt not issued by the store or already used");
			string productId = receipt.Substring(receipt.LastIndexOf(':') + 1);
			JsonNode package = paywalls.SelectMany(paywall => paywall["PackagesList"].AsArray())
				.Concat(promotions["SalesPromotions"].AsArray().SelectMany(promotion => promotion["Packages"].AsArray()))
				.FirstOrDefault(p => Num(p, "ID").ToString() == productId);
			if (package == null)
				return Fail(BadRequest, "Unknown product");
			redeemedReceipts.Add(receipt);
			JsonNode credit = package["FinalPurchaseCredit"];
			user.Chips += Num(credit, "Chips");
			user.Gold += Num(credit, "Gold");
			user.Spins += Num(credit, "Spins");
			return Ok(new JsonObject { ["Success"] = true, ["Wallet"] = Wallet(user) });
		}

		private JsonObject GetAlerts(UserState user, NameValueCollection query)
		{
			return Ok(new JsonObject { ["Alerts"] = Alerts(user, (int)Arg(query, "AlertType")) });
		}

		// Pending alerts grouped by Key; type 0 means all.
		private JsonArray Alerts(UserState user, int type)
		{
			JsonArray groups = new JsonArray();
			foreach (IGrouping<int, AlertState> group in user.Alerts.Where(a => !a.Accepted && (type == 0 || a.Key == type)).GroupBy(a => a.Key))
			{
				JsonArray values = new JsonArray(group.Select(a => (JsonNode)new JsonObject { ["ID"] = a.Id, ["GameTypeID"] = a.GameTypeID, ["Rank"] = a.Rank,
					["TournamentRoomID"] = a.RoomId, ["TournamentName"] = a.TournamentName, ["Prize"] = a.Prize }).ToArray());
				groups.Add(new JsonObject { ["Key"] = group.Key, ["Value"] = values });
			}
			return groups;
		}

		// Accepting applies the alert's prize and experience once; accepting it again only answers the wallet.
		private JsonObject AcceptAlert(UserState user, NameValueCollection query)
		{
			long id = Arg(query, "AlertId");
			AlertState alert = user.Alerts.Find(a => a.Id == id);
			if (alert == null)
				return Fail(BadRequest, "Unknown AlertId");
			if (!alert.Accepted)
			{
				alert.Accepted = true;
				user.Chips += alert.Prize;
				AddXp(user, alert.Experience);
			}
			return Ok(new JsonObject { ["AlertID"] = alert.Id, ["ExperiencePoints"] = alert.Experience, ["Wallet"] = Wallet(user) });
		}

		private AlertState AddAlert(UserState user, int key, int gameType, int rank, long roomId, string name, long prize, long experience)
		{
			AlertState alert = new AlertState { Id = NextId(), Key = key, GameTypeID = gameType, Rank = rank, RoomId = roomId, TournamentName = name, Prize = prize, Experience = experience };
			user.Alerts.Add(alert);
			return alert;
		}
	}
}
