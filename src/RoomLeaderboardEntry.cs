/*
 * One row of a room leaderboard: rank, name, score and avatar for a participant, or only a rank
 * for an empty seat when set up as a placeholder. Both setup paths end in UpdateBg, which picks
 * the background sprite and text colour from the rank. Avatar loading is keyed on
 * avatarTextureUrl. A request is skipped when the URL matches the last one, and a response whose
 * URL no longer matches is dropped, so a row recycled for a new participant keeps the right image.
 */
using UnityEngine;
using System;

public class RoomLeaderboardEntry : MonoBehaviour
{
	public UITexture avatarTexture;
	public UILabel rankLabel;
	public UILabel nameLabel;
	public UILabel scoreLabel;
	public UISprite backgroundImage;
	public AtlasSpriteParser spriteParser;
	
	private string avatarTextureUrl;

	public TournamentParticipantShort tournamentParticipantObject;
	
	private bool _placeholderEntry;
	public bool isPlaceholderEntry {
		get {
			return _placeholderEntry;
		}
	}

	public void SetupAsPlaceholder(int rank)
	{
		_placeholderEntry = true;

		tournamentParticipantObject = null;

		// Rank 5 shows as "5" in the label, while the object name pads it to "005".
		rankLabel.text = rank.ToString("0");
		
		nameLabel.text = string.Empty;
		scoreLabel.text = string.Empty;
		
		this.gameObject.transform.name = "LeaderboardEntry - Placeholder" + " - " + rank.ToString ("000");
		
		avatarTexture.mainTexture = null;
		// The blanked avatar is downloaded again for the next participant, even with the same URL.
		avatarTextureUrl = null;
		
		UpdateBg(rank);
	}
	
	public void UpdateWithTournamentParticipantShort(TournamentParticipantShort participant, bool updateGameObjectName = false, bool myself = false)
	{
		_placeholderEntry = false;

		tournamentParticipantObject = participant;

		rankLabel.text = participant.rank.ToString ("0");
		
		if ( myself )
		{
			// The local player's row shows "ME" instead of the avatar name.
			nameLabel.text = "ME";
		}
		else
		{
			nameLabel.text = StringUtils.UppercaseFirst(participant.avatar.name);
		}
		
		
		// The score is cast to ulong for the short-number formatter.
		scoreLabel.text = Utilities.FormatNumberMBK((ulong)participant.totalScore);
		
		// Renaming is optional; the local player's top entry is updated with false and keeps its
		// name.
		if (updateGameObjectName) {
			this.gameObject.transform.name = "LeaderboardEntry" + " - " + participant.rank.ToString ("000");
		}
		
		UpdateImageUrl (participant.avatar.imageURL);
		
		UpdateBg(participant.rank);
	}
	
	public void UpdateBg(int rank)
	{
		if (backgroundImage==null)
		{
			return;
		}
		
		Color textColor = Color.black;
		
		// Ranks 1 and 2 get their own backgrounds with white text. Every other rank, including
		// placeholder ranks above 2, uses the default background with black text.
		if ( rank == 1 )
		{
			backgroundImage.spriteName = "room_first_leaderboard";
			textColor = Color.white;
		}
		else if ( rank == 2 )
		{
			backgroundImage.spriteName = "room_second_leaderboard";
			textColor = Color.white;
		}
		else
		{
			backgroundImage.spriteName = "room_other_leaderboard";
			textColor = Color.black;
		}
		
		rankLabel.color = textColor;
		nameLabel.color = textColor;
		scoreLabel.color = textColor;
		
		// The atlas and sprite are refreshed so the new sprite name shows at once.
		spriteParser.UpdateAtlas();
		backgroundImage.Update ();
	}
	
	/// <summary>
	/// Returns null for a placeholder row, which has no participant.
	/// </summary>
	public string GetUserID()
	{
		if ( tournamentParticipantObject == null )
		{
			return null;
		}

		return tournamentParticipantObject.avatar.userId;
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
		Connection.Instance.GetImageFromUrl( imageURL.Replace("\\", string.Empty), GetTextureImageSuccess, GetTextureImageFailure);
		avatarTextureUrl = imageURL;
	}
	
	private void GetTextureImageSuccess(WWW www)
	{
		// A download for an earlier participant's URL is dropped, so it does not replace the avatar.
		if (avatarTextureUrl == null || www.url != avatarTextureUrl.Replace("\\", string.Empty))
		{
			return;
		}
		Texture2D newTexture = www.texture;
		
		if (newTexture==null)
		{
			Debug.LogError ("User avatar link is broken" + www.url);
		}
		else
		{
			avatarTexture.mainTexture = newTexture;
		}
	}
	
	private void GetTextureImageFailure(WWW www, int parsedError)
	{
		Debug.LogError("GetTextureImageFailure: " + www.error + " Parsed: " + parsedError);
		
		// Forgetting the URL lets a later update retry the same image.
		avatarTextureUrl = null;
	}
	#endregion
}
