/// <summary>
/// An abstract base for per-machine logic: line win checks, bet limits, total bet, payout,
/// background swapping and reel stop sounds, tied to one engine.
/// </summary>
public abstract class SlotEngineExtension
{
    public SlotEngineNGUI slotEngine;
    //Implement in every single slot machine extension
    public abstract void  CheckLinesVictory();
    public abstract bool IsBetAllowed(float betValue = -1);
    public abstract float GetTotalBet();
    public abstract void  CalculatePayout();
    public abstract void  ChangeSlotBackground(bool freeSpinsAssets);
    public abstract void PlayStopReelSound(int reelIndex);
}
