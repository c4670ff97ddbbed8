/*
 * Describes one popup to show: its ID, texts, images, opening sound, type, an optional level-up,
 * alert or tournament payload, and callbacks for open, close, confirm and cancel. Each constructor
 * fills a different subset, and the rest keep their defaults, such as empty level strings and
 * mustStopTime true. Two popups count as equal when their popupID values match. SetLevelUpAlert
 * turns a LevelUpAlert into display strings.
 */
using UnityEngine;

public class PopupModel {

	public long popupID;
	public string contentText;
	public string buttonText;
    public string contentImage;
    public string titleImage;
    public AudioClip openingSound;
    
    public PopupType pType;

    public string levelNumber = string.Empty;
    public string levelMultiplier = string.Empty;
    public string levelMultiplierText = string.Empty;
    public string maxBet = string.Empty;
    public string maxBetText= string.Empty;
    public string bonusText= string.Empty;

    public bool mustStopTime = true;    // by default, all popups stop time


    public System.Action popupOpenedCallback;
	public System.Action popupClosedCallback;
	public System.Action popupConfirmedCallback;
	public System.Action popupCancelledCallback;
	public bool confirmedAction = false;
	public bool cancelledAction = false;
    public LevelUpAlert lvlUpAlert;
    public Alert alert;
    public Tournament tournament;


    // empty constructor for dipslaying uinfo messages (wait for response, busy server,a.s.o)
    public PopupModel() {}

    public PopupModel(long popupID, string contentText = null, string buttonText = null, string contentImage = null, string titleImage = null, 
            PopupType type = PopupType.Default, System.Action popupOpenedCallback = null,System.Action popupClosedCallback = null) {
        this.popupID = popupID;
        // Without contentText the ID itself becomes the text, so popupID 42 gives "42".
        this.contentText = (contentText == null)? (popupID + string.Empty) : contentText;
        this.buttonText = buttonText;
        this.contentImage = contentImage;
        this.titleImage = titleImage;
        this.pType = type;
        this.popupOpenedCallback = popupOpenedCallback;
        this.popupClosedCallback = popupClosedCallback;
    }
    /// <summary>
    /// Copies the four strings from PopupStrings; unlike the constructor above, a null contentText
    /// stays null.
    /// </summary>
    public PopupModel(long popupID, PopupStrings content, 
                      PopupType type = PopupType.Default, AudioClip openingSound = null,
                      System.Action popupOpenedCallback = null,System.Action popupClosedCallback = null) {
        this.popupID = popupID;
        this.contentText = content.contentText;
        this.buttonText = content.buttonText;
        this.contentImage = content.contentImage;
        this.titleImage = content.titleImage;
        this.pType = type;
        this.openingSound = openingSound;
        this.popupOpenedCallback = popupOpenedCallback;
        this.popupClosedCallback = popupClosedCallback;
    }
    /// <summary>
    /// Leaves every text and image field null and sets only the ID, type, sound and callbacks.
    /// </summary>
    public PopupModel(long popupID,
                      PopupType type = PopupType.Default, AudioClip openingSound = null,
                      System.Action popupOpenedCallback = null, System.Action popupClosedCallback = null) {
        this.popupID = popupID;
        this.pType = type;
        this.openingSound = openingSound;
        this.popupOpenedCallback = popupOpenedCallback;
        this.popupClosedCallback = popupClosedCallback;
    }
    /// <summary>
    /// The type defaults to TournamentJoin; the texts stay null.
    /// </summary>
    public PopupModel(long popupID, Tournament tournament,
                      PopupType type = PopupType.TournamentJoin,
                      System.Action popupOpenedCallback = null,System.Action popupClosedCallback = null) {
        this.popupID = popupID;
        this.pType = type;
        this.tournament = tournament;
        this.popupOpenedCallback = popupOpenedCallback;
        this.popupClosedCallback = popupClosedCallback;
    }

    /// <summary>
    /// Compares only popupID, so models with different content but the same ID are equal; a null
    /// argument throws.
    /// </summary>
    public bool isEqualTo(PopupModel popup) {
        return(popup.popupID == popupID);
    }

    public void SetLevelUpAlert(LevelUpAlert lvlAlert)
    {
        lvlUpAlert = lvlAlert;
        levelNumber = StringUtils.FormatNumberToString(lvlAlert.levelNumber);
        // The multiplier label is the formatted currentMultiplier with an "X" in front.
        levelMultiplier = "X" + StringUtils.FormatNumberToString(lvlAlert.currentMultiplier);
        levelMultiplierText = lvlAlert.nextMultiplierDescription;
        maxBet = StringUtils.FormatNumberToString(lvlAlert.maxBet);
        maxBetText = lvlAlert.nextMaxBetDescription;
        // bonusText comes from the chips of the alert's bonus Wallet with 0 as the second
        // formatting argument, so lvlAlert and its bonus must not be null.
        bonusText = StringUtils.FormatNumberToString(lvlAlert.bonus.chips, 0);
    }

}
