/*
 * Reads a user avatar from a JSON object: image URL, name and the IsFBUser flag, plus the user id
 * taken as the originalNumber text of UserId. ToString prints all four.
 */
using UnityEngine;

public class Avatar
{
	public string imageURL;
	public string userId;
	public string name;
	public bool isFBUser;

	public Avatar(JSONObject jsonObj)
	{
		if(jsonObj == null)
		{
			Debug.LogError("Avatar initWithJSONObject: jsonObj null");
		}

		this.imageURL   = jsonObj["ImageURL"].str;
		this.userId     = jsonObj["UserId"].originalNumber;
		this.name       = jsonObj["Name"].str;
		this.isFBUser   = jsonObj["IsFBUser"].b;
	}

	public override string ToString()
	{
		return "[Avatar] imageURL:" + this.imageURL + " userId:" + this.userId + " name:" + this.name + " IsFBUser: " + isFBUser;
	}
}
