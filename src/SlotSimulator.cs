/// <summary>
/// The running totals of a headless payout simulation, read by the extensions when the engine's
/// simulatorMode is on: the bet of a spin, the free spins won and whether they are being played.
/// </summary>
public class SlotSimulator {
	public long totalBet;
	public int persistentFreeSpins;
	public bool freeSpinsModeOn;
}
