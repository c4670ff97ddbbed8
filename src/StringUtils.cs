using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The game's message texts and the formatters of numbers, dates and names shown on labels.
/// </summary>
public static class StringUtils
{
	/// <summary>
	/// The key of the slot configs' transport encoding, shared with the server.
	/// </summary>
	public const string CONFIG_KEY = "slot-config-transport-key";

	public static string ErrorTryAgainMessage = "Something went wrong. Please try again.";
	public static string ErrorOpsMessage = "Oops! Something went wrong.";
	public static string ErrorFacebookAuthentication = "Could not connect with Facebook. Please try again.";
	public static string PurchaseError = "The purchase could not be completed.";
	public static string PurchaseWaitingForApproval = "The purchase is waiting for approval.";
	public static string TournamentEnded = "This tournament has ended.";
	public static string TournamentLocked = "This tournament is locked.";
	public static string TournamentAlreadyJoined = "You have already joined this tournament.";

	public static PopupStrings OutOfCoins = new PopupStrings("You are out of coins! Get more coins to keep spinning.", "Get coins", "coins", "outOfCoinsTitle");
	public static PopupStrings NotEnoughGold = new PopupStrings("You don't have enough gold.", "Get gold", "gold", "notEnoughGoldTitle");

	/// <summary>
	/// Groups the thousands, e.g. 1234567 gives "1,234,567" and (9.5, 2) gives "9.50".
	/// </summary>
	public static string FormatNumberToString(double value, int decimals = 0)
	{
		return value.ToString("N" + decimals, CultureInfo.InvariantCulture);
	}

	public static string FormatNumericStringToColorTaggedNguiLabel(string formatted)
	{
		return "[FFD700]" + formatted + "[-]";
	}

	/// <summary>
	/// 1 gives "1st", 12 gives "12th", 23 gives "23rd"; extra follows the suffix.
	/// </summary>
	public static string AddOrdinal(int n, string extra = "")
	{
		string suffix = "th";
		if (n % 100 < 11 || n % 100 > 13) {
			switch (n % 10) {
			case 1: suffix = "st"; break;
			case 2: suffix = "nd"; break;
			case 3: suffix = "rd"; break;
			}
		}
		return n + suffix + extra;
	}

	/// <summary>
	/// Reads an ISO 8601 date of the server, e.g. 2016-07-14T18:00:00Z, as universal time.
	/// </summary>
	public static bool TryParseTournamentDate(string dateString, out DateTime date)
	{
		return DateTime.TryParse(dateString, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date);
	}

	public static string UppercaseFirst(string s)
	{
		if (string.IsNullOrEmpty(s)) {
			return string.Empty;
		}
		return char.ToUpper(s[0]) + s.Substring(1);
	}

	/// <summary>
	/// Undoes the server's AES encoding of a slot config: Base64 text, key and IV derived from CONFIG_KEY.
	/// </summary>
	public static string DecryptString(string encrypted)
	{
		using (Aes aes = Aes.Create()) {
			byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(CONFIG_KEY));
			aes.Key = hash;
			byte[] iv = new byte[16];
			Array.Copy(hash, iv, 16);
			byte[] plain = aes.DecryptCbc(Convert.FromBase64String(encrypted), iv);
			return Encoding.UTF8.GetString(plain);
		}
	}
}
