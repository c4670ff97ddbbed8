/*
 * Parses the user's tournaments into a list in server order and a dictionary keyed by tournament
 * and room id; both hold the same MyTournament objects. Each entry's order field records its
 * index. A non-Success status or missing Data leaves isValid false, as in the other result types.
 */
using System.Collections.Generic;
using UnityEngine;

public class GetMyTournamentsResult
{
	public bool isValid;
	public string error;
	public StatusEnum status;

	public Dictionary<string, MyTournament> userTournamentsDictionary;
	public List<MyTournament> userTournaments;

	#region Initialization
	
	public GetMyTournamentsResult(string jsonString)
	{
		InitWithJSONString(jsonString);
	}
	
	public GetMyTournamentsResult(JSONObject obj)
	{
		InitWithJSONObject(obj);
	}

	public void InitWithJSONString(string jsonString)
	{
		isValid = false;
		JSONObject json = new JSONObject(jsonString);

		UnityEngine.Debug.Log(json.ToString());
		this.error = json["Error"].str;
		this.status = (StatusEnum)((int)(json["Status"].n));
		JSONObject data = json["Data"];
		if (data == null || status != StatusEnum.Success)
		{
			UnityEngine.Debug.LogError(this.status + " - " + this.error + "-" + data);
			return;
		}
		InitWithJSONObject(data);
	}

	public void InitWithJSONObject(JSONObject data)
	{

		isValid = false;
		userTournaments = new List<MyTournament>();
		userTournamentsDictionary = new Dictionary<string, MyTournament>();

		List<JSONObject> myTournaments = data["Tournaments"].list;

		for (int i = 0; i < myTournaments.Count; ++i)
		{
			JSONObject tournament = myTournaments[i];
			MyTournament myTournament = new MyTournament(tournament);
			// order keeps the server position, so the third entry gets 2.
			myTournament.order = i;
			userTournaments.Add(myTournament);
			// Dictionary.Add throws on a second entry with the same tournament and room ids, which
			// leaves isValid false.
			userTournamentsDictionary.Add(UserTournamentKeyForMyTournament(myTournament), myTournament);
		}

		isValid = true;
	}

	/// <summary>
	/// The tournament and room ids joined with a separator, so tournament "12" with room "3" gives
	/// "12-3" and tournament "1" with room "23" gives "1-23".
	/// </summary>
	public static string UserTournamentKeyForMyTournament(MyTournament t)
	{
		return t.tournamentID + "-" + t.roomID;
	}


	
	#endregion
}
