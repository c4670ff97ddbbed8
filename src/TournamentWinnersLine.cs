/*
 * One line of the tournament results list, showing rank, name ("ME" for the local player), score,
 * prize and avatar of a participant. The first- or second-place background is used only when a
 * prize was won at rank 1 or 2. Every other line uses the default background. Avatar loading skips
 * a repeat request for the same URL and forgets the URL after a failure so it can be retried.
 */
using UnityEngine;
using System;

public class TournamentWinnersLine : MonoBehaviour
{
	public UITexture avatarTexture;
	public UILabel rankLabel;
	public UILabel nameLabel;
	public UILabel scoreLabel;
	public UILabel prizeLabel;
	public UISprite firstBg;
	public UISprite secondBg;
	public UISprite defaultBg;
	
	private string avatarTextureUrl;

	public void UpdateWithParticipant(TournamentParticipant participant)
	{
		String avatarUserName;
		if (participant.avatar.userId == UserManager.Instance.currentUser.userId)
		{
			avatarUserName = "ME";
		}
		else
		{
			avatarUserName = participant.avatar.name.ToString();
		}
		
		rankLabel.text = participant.rank.ToString ();
		nameLabel.text = avatarUserName;
		scoreLabel.text = StringUtils.FormatNumberToString(participant.totalScore);
		prizeLabel.text = StringUtils.FormatNumberToString(participant.wonPrize);
		
		// A zero prize always gets the default background, e.g. rank 1 with prize 0.
		if (participant.wonPrize == 0)
		{
			firstBg.enabled = false;
			secondBg.enabled = false;
			defaultBg.enabled = true;
		}
		else
		{
			switch (participant.rank)
			{
				case 1:
					firstBg.enabled = true;
					secondBg.enabled = false;
					defaultBg.enabled = false;
					break;
				case 2:
					firstBg.enabled = false;
					secondBg.enabled = true;
					defaultBg.enabled = false;
					break;
				default:
					firstBg.enabled = false;
					secondBg.enabled = false;
					defaultBg.enabled = true;
					break;
			}
		}
		
		UpdateImageUrl (participant.avatar.imageURL);
	}
	
	#region AvatarImages
	public void UpdateImageUrl( string imageURL )
	{
		if (imageURL==null)
		{
			Debug.LogError("null imageURL");
			return;
		}
		
		if ( avatarTextureUrl != null && imageURL.Equals (avatarTextureUrl)==true )
		{
			// The url correspond to the texture already loaded
			return;
		}
		
		GetTextureImage( imageURL );
	}
	
	public void GetTextureImage( string imageURL )
	{
		// Backslashes are removed for the request, but the stored URL keeps them, so the repeat
		// check compares raw URLs.
		Connection.Instance.GetImageFromUrl( imageURL.Replace("\\", string.Empty), GetTextureImageSuccess, GetTextureImageFailure);
		avatarTextureUrl = imageURL;
	}
	
	private void GetTextureImageSuccess(WWW www)
	{
		// The response texture is applied as it is; a null texture is then logged as a broken
		// link.
		avatarTexture.mainTexture = www.texture;
		if (avatarTexture.mainTexture == null)
		{
			Debug.LogError ("User avatar link is broken" + www.url);
		}
	}
	
	private void GetTextureImageFailure(WWW www, int parsedError)
	{
		Debug.LogError("GetTextureImageFailure: " + www.error + " Parsed: " + parsedError);
		
		avatarTextureUrl = null;
	}
	#endregion
}
