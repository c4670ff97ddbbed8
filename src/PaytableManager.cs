/*
 * Shows a paytable and pages through it. ReadyPaytable picks the sprite and button panel for the
 * slot layout. ShowPaytable and HidePaytable switch visibility and pause or resume time.
 * CycleForward and CycleBack step through the sprites "paytable_0" to "paytable_3" and wrap at
 * both ends. TogglePaytableVisibility does nothing while the slot engine reports a spin, bonus,
 * big win, level-up or tournament state.
 */
using UnityEngine;

public class PaytableManager : MonoBehaviour
{
	public SlotEngineNGUI slotEngine;
	
	public UISprite spritePanel;
	public UIPanel paytableButtonsPanel;

	public UISprite spritePanelFirewolf;
	public UIPanel paytableButtonsPanelFirewolf;
	
	public int lastSelectedPanel = 0;
	public bool isActive = false;
	
	/// <summary>
	/// Number of paytable pages; the page index is kept in the range 0 to panelsAmount - 1.
	/// </summary>
	private int panelsAmount = 4;
	
	public void ReadyPaytable()
	{
		// Layout 1 swaps in the alternate sprite and panel and hides the default panel; any other
		// value keeps the inspector references.
		switch(slotEngine.slotLayoutType)
		{
			case 0:
			break;
			
			
			case 1:
				spritePanel = spritePanelFirewolf;
				paytableButtonsPanel.gameObject.SetActive(false);
				paytableButtonsPanel = paytableButtonsPanelFirewolf;
			break;
		}
		
			
		
	}
	
	public void ShowPaytable()
	{
		if(isActive == true)
		{
			return;
		}
		
		// Each showing starts again at the first page.
		lastSelectedPanel = 0;
		spritePanel.spriteName = "paytable_" + lastSelectedPanel;
		// The atlas is refreshed after each sprite name change so the new page is drawn.
		spritePanel.GetComponent<AtlasSpriteParser>().UpdateAtlas();
				
		spritePanel.enabled = true;
				
		paytableButtonsPanel.alpha = 1;
				
		isActive = true;
				
		// Time stays paused while the paytable is visible; HidePaytable sets it back to 1.
		Time.timeScale = 0f;
	}
	
	public void HidePaytable()
	{
		if(isActive == false)
		{
			return;
		}
		
		spritePanel.enabled = false;
		
		isActive = false;
		
		paytableButtonsPanel.alpha = 0;
		
		Time.timeScale = 1f;
	}
	
	public void TogglePaytableVisibility()
	{
		if(slotEngine.isSpinning == true)
		{
			return;
		}
		
		if(slotEngine.freeSpinsModeActive == true)
		{
			return;
		}
		
		if(slotEngine.slotGotScatter == true)
		{
			return;
		}
	
		if(slotEngine.slotGotBigWin == true)
		{
			return;
		}

		if(slotEngine.slotGotBonus == true)
		{
			return;
		}
		
		if(slotEngine.userMustLevelUp)
		{
			return;
		}
		
		if(slotEngine.animationsEngine.isGameLevelUpAnimationActive == true)
		{
			return;
		}
		
		if(slotEngine.animationsEngine.isBonusGameActive == true)
		{
			return;
		}

		if (slotEngine.isTournament)
		{
			return;
		}		
		
		if(isActive == true)
		{
			HidePaytable();
		}
		else
		{
			ShowPaytable();
		}
	}	
	
	public void CycleForward()
	{
		lastSelectedPanel ++;
		
		// Example: from page 3, ++ gives 4 and 4 - 4 * floor(1) = 0. From page 0, -- gives -1 and
		// -1 - 4 * floor(-0.25) = 3.
		lastSelectedPanel = (int) Mathf.Floor(NormalizedMod(lastSelectedPanel, panelsAmount));
				
		spritePanel.spriteName = "paytable_" + lastSelectedPanel;
		spritePanel.GetComponent<AtlasSpriteParser>().UpdateAtlas();
	}
	
		public void CycleBack()
	{
		lastSelectedPanel --;
		
		lastSelectedPanel = (int) Mathf.Floor(NormalizedMod(lastSelectedPanel, panelsAmount));
		
		spritePanel.spriteName = "paytable_" + lastSelectedPanel;
		spritePanel.GetComponent<AtlasSpriteParser>().UpdateAtlas();
	}
	
		private float NormalizedMod(float a, float b){
  			// A floor-based modulo gives a result from 0 up to b for a positive b even when a is
  			// negative, unlike C#'s %, which keeps the sign of a.
  			return a - b * Mathf.Floor(a / b);
		}
	
}
