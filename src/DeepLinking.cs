/// <summary>
/// Deep-link path strings for paywall, bonus wheel, direct purchase and tournament destinations;
/// they are static but not readonly, so any code can reassign them.
/// </summary>
public static class DeepLinking
{
    //CHIPS
    public static string PAYWALL_CHIPS = "paywall/chips";

    //SPINS
    public static string PAYWALL_SPINS = "paywall/spins";

    //BUNDLES
    public static string PAYWALL_BUNDLES = "paywall/bundles";

    public static string BONUSWHEEL = "bonuswheel";

    public static string DIRECT_IAP = "direct/";

    public static string TOURNAMENTS_ALL = "tournaments/all";
}
