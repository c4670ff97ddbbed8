/*
 * Copies six text fields of a PopupModel unchanged into the matching labels of the level-up popup,
 * with no formatting or checks.
 */
using UnityEngine;

public class LevelUpPopupController : MonoBehaviour 
{
	public UILabel levelNumberTextLabel;
	public UILabel levelMultiplierLabel;
	public UILabel levelMultiplierTextLabel;
	public UILabel maxBetLabel;
	public UILabel maxBetTextLabel;
	public UILabel bonusLabel;

	public void UpdateWithModel(PopupModel model)
	{
		levelNumberTextLabel.text = model.levelNumber;
		levelMultiplierLabel.text = model.levelMultiplier;
		levelMultiplierTextLabel.text = model.levelMultiplierText;
		maxBetLabel.text = model.maxBet;
		maxBetTextLabel.text = model.maxBetText;
		bonusLabel.text = model.bonusText;
	}
}
