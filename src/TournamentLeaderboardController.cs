/*
 * Keeps the in-game tournament leaderboard in step with server data. UpdateWithRoom sets the prize
 * pool, the countdown and the seat count from a full room, and spin results feed participant
 * updates. Both routes end in UpdateWithParticipantsShort, which compares the new participants
 * with the rows keyed by user id. It updates rows still present, and gives newcomers the rows of
 * departed players and old placeholders before creating new ones from the prefab. Empty seats up
 * to tournamentMaxPlayerNumber are then padded with placeholder rows, leftover rows are removed
 * and the grid is repositioned.
 */
using UnityEngine;
using System.Collections.Generic;

public class TournamentLeaderboardController : MonoBehaviour
{
	public GameObject leaderboardEntryPrefab;
	
	public UILabel timeLeftLabel;
	public UILabel prizePoolLabel;
	
	public RoomLeaderboardEntry userLeaderboardTopEntry;
	
	public UIGrid leaderboardGrid;
	
	/// <summary>
	/// Live participant rows, keyed by the avatar userId. Placeholder rows are kept apart in the
	/// list below.
	/// </summary>
	public Dictionary<string, RoomLeaderboardEntry> participantsLeaderboardEntries;
	
	public List<RoomLeaderboardEntry> placeholdersLeaderboadEntries;

	public Countdown timeLeftCountdown;
	private System.DateTime? completionDate;
	
	/// <summary>
	/// Stays -1 until a room sets it, so spin updates before then add no placeholders.
	/// </summary>
	public int tournamentMaxPlayerNumber = -1;
	
	public void UpdateWithRoom(TournamentRoom room)
	{
		if (room == null)
		{
			Debug.LogError("room == null");
			return;
		}
		
		if (room.roomData == null)
		{
			Debug.LogError("room.roomData == null");
			return;
		}
		
		prizePoolLabel.text = StringUtils.FormatNumberToString(room.prizePool);
		
		TournamentRoomData roomData = room.roomData;
		if (roomData.completionTime.HasValue)
		{
			// The countdown restarts only when the completion time is new or has changed, so
			// repeated room updates do not reset a running timer.
			if (!this.completionDate.HasValue || (this.completionDate.HasValue && roomData.completionTime.Value.CompareTo(this.completionDate) != 0))
			{
				System.TimeSpan dateDiff = roomData.completionTime.Value - System.DateTime.UtcNow;
				double countdownMS = dateDiff.TotalMilliseconds;
				// Clamped to zero when the completion time has already passed.
				if (countdownMS < 0)
				{
					countdownMS = 0;
				}
				
				timeLeftCountdown.StartCountdown(countdownMS, OnCountdownEnded);
				this.completionDate = roomData.completionTime.Value;
			}
			else
			{
				Debug.LogWarning("no need to update countdown");
			}
		}
		else
		{
			Debug.LogError("missing completionTime");
		}
		
		tournamentMaxPlayerNumber = room.maxPlayers;
		
		UpdateWithParticipants(room.participants);
	}
	
	public void UpdateWithSpinResult(SpinResultTournament spinResult)
	{
		if (spinResult == null)
		{
			Debug.LogError("spinResult == null");
			return;
		}
		
		if (spinResult.orderedParticipantsByUserID == null)
		{
			Debug.LogError("spinResult.orderedParticipantsByUserID == null");
			return;
		}
		
		UpdateWithParticipantsShort(spinResult.orderedParticipantsByUserID);
	}
	
	public void UpdateWithParticipants(Dictionary<string, TournamentParticipant> participants)
	{
		Dictionary<string, TournamentParticipantShort> participantsShort = new Dictionary<string, TournamentParticipantShort>();
		
		foreach (TournamentParticipant participant in participants.Values)
		{
			// Re-keyed by avatar userId, the same key the rows use. A duplicate userId would make
			// Dictionary.Add throw.
			participantsShort.Add(participant.avatar.userId, participant.GetTournamentParticipantShort());
		}
		
		UpdateWithParticipantsShort(participantsShort);
	}
	
	public void UpdateWithParticipantsShort(Dictionary<string, TournamentParticipantShort> newParticipants)
	{
		if (participantsLeaderboardEntries == null)
		{
			participantsLeaderboardEntries = new Dictionary<string, RoomLeaderboardEntry>();
		}
		
		if (placeholdersLeaderboadEntries == null)
		{
			placeholdersLeaderboadEntries = new List<RoomLeaderboardEntry>();
		}
		
		//This is the userID, cannot be compared with participant.UserID which is actuall the avatarUID
		string myUserID = UserManager.Instance.currentUser.userId;
		
		// The local player's top entry is updated only if the player is in the list. Otherwise the
		// error is logged and the rest of the update still runs.
		if (!newParticipants.ContainsKey(myUserID))
		{
			Debug.LogError("missing user in the participants");
		}
		else
		{
			TournamentParticipantShort myInfo = newParticipants[myUserID];
			
			userLeaderboardTopEntry.UpdateWithTournamentParticipantShort(myInfo, false, true);
		}
		
		//Join and leave the participants
		List<RoomLeaderboardEntry> reusableLeaderboardEntries = new List<RoomLeaderboardEntry>();
		// Removals are collected here and applied after the loop, because the dictionary cannot
		// change while its keys are being enumerated.
		List<string> entiresToRemove = new List<string>();
		
		foreach (string userID in participantsLeaderboardEntries.Keys)
		{
			RoomLeaderboardEntry currentEntry = participantsLeaderboardEntries[userID];
			
			bool participantFromEntryIsStillInNext = userID != null && newParticipants.ContainsKey(userID);
			
			if (participantFromEntryIsStillInNext)
			{
				TournamentParticipantShort newParticipant = newParticipants[userID];
				bool myself = UserManager.Instance.currentUser.userId == userID;
				// Existing rows get the new rank and score, are renamed, and are re-shown.
				currentEntry.UpdateWithTournamentParticipantShort(newParticipant, true, myself);
				
				currentEntry.gameObject.SetActive(true);
			}
			else
			{
				reusableLeaderboardEntries.Add(currentEntry);
				entiresToRemove.Add(userID);
			}
		}
		
		foreach (string userID in entiresToRemove)
		{
			participantsLeaderboardEntries.Remove(userID);
		}
		
		// Every current placeholder joins the reuse pool, so placeholder rows are rebuilt from
		// scratch on each call.
		foreach (RoomLeaderboardEntry reusableEntry in placeholdersLeaderboadEntries)
		{
			reusableLeaderboardEntries.Add(reusableEntry);
		}
		placeholdersLeaderboadEntries.Clear();
		
		
		foreach (TournamentParticipantShort newParticipant in newParticipants.Values)
		{
			string newParticipantID = newParticipant.avatar.userId;
			
			if (!participantsLeaderboardEntries.ContainsKey(newParticipantID))
			{
				
				RoomLeaderboardEntry currentEntry = null;
				
				// Rows are reused in pool order: departed players' rows first, then old
				// placeholders.
				if (reusableLeaderboardEntries.Count > 0)
				{
					currentEntry = reusableLeaderboardEntries[0];
					
					reusableLeaderboardEntries.Remove(currentEntry);
				}
				else
				{
					GameObject leaderboardEntryObject = NGUITools.AddChild(leaderboardGrid.gameObject, leaderboardEntryPrefab);
					currentEntry = leaderboardEntryObject.GetComponent<RoomLeaderboardEntry>();
				}
				
				
				bool myself = UserManager.Instance.currentUser.userId == newParticipantID;
				currentEntry.UpdateWithTournamentParticipantShort(newParticipant, true, myself);
				
				participantsLeaderboardEntries.Add(newParticipantID, currentEntry);
			}
		}
		
		// E.g. 8 max players and 5 participants give 3 placeholders ranked 6, 7 and 8.
		if ( participantsLeaderboardEntries.Count < tournamentMaxPlayerNumber )
		{
			int placeHolderCount = tournamentMaxPlayerNumber - participantsLeaderboardEntries.Count;
			for (int i = 0; i < placeHolderCount; ++i)
			{
				RoomLeaderboardEntry currentEntry = null;
				
				if (reusableLeaderboardEntries.Count > 0)
				{
					currentEntry = reusableLeaderboardEntries[0];
					
					reusableLeaderboardEntries.Remove(currentEntry);
				}
				else
				{
					GameObject leaderboardEntryObject = NGUITools.AddChild(leaderboardGrid.gameObject, leaderboardEntryPrefab);
					currentEntry = leaderboardEntryObject.GetComponent<RoomLeaderboardEntry>();
				}
				
				currentEntry.SetupAsPlaceholder (participantsLeaderboardEntries.Count + i + 1);
				placeholdersLeaderboadEntries.Add(currentEntry);
			}
		}
		
		//Everything that's left is no longer in the room.
		foreach (RoomLeaderboardEntry entryToRemove in reusableLeaderboardEntries)
		{
			// Rows not reused by anyone are passed to the grid's RemoveChild.
			leaderboardGrid.RemoveChild(entryToRemove.transform);
		}
		
		// Asks the grid to lay out its children again after rows were added or removed.
		leaderboardGrid.repositionNow = true;
	}
	
	/// <summary>
	/// Finds the slot engine by the object name "Slot" and marks its tournament countdown as ended.
	/// It then shows the completed popup with the engine's machine type, total score and confirm
	/// callback.
	/// </summary>
	public void OnCountdownEnded(bool reachedTheEnd)
	{
		Debug.LogWarning("OnCountdownEnded");
		
		SlotEngineNGUI slotEngine = GameObject.Find("Slot").GetComponent<SlotEngineNGUI>();
		
		slotEngine.tournamentCountdownEnded = true;
		
		GlobalPopups.ShowTournamentCompletedPopup(slotEngine.slotMachineSettings.machineType, slotEngine.tournamentTotalScore, slotEngine.TournamentCompletedPopupConfirmed);
	}
	
}
