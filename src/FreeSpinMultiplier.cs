/// <summary>
/// Value type tying a multiplier to a minimum and maximum symbol count; the constructor copies all
/// three without checking their order.
/// </summary>
public struct FreeSpinMultiplier
{
    public int minNumberOfSymbols;
    public int maxNumberOfSymbols;
    public int multiplier;

    public FreeSpinMultiplier(int minNumberOfSymbols, int maxNumberOfSymbols, int multiplier)
    {
        this.minNumberOfSymbols = minNumberOfSymbols;
        this.maxNumberOfSymbols = maxNumberOfSymbols;
        this.multiplier = multiplier;
    }
}
