/*
 * Three static classes hold plain int constants for ad behaviour modes, ad timings and ad network
 * choices, which can be used anywhere an int is expected.
 */
using UnityEngine;

public static class AdsBehaviours
{
    public const int NONE = 0;
    public const int ONCE_RETURNLOBBY = 1;
    public const int ONCE_AFTERBONUSWHEEL = 4;
    public const int UNLIMITED_AFTERBONUSWHEEL = 5;
}

public static class AdsTimings
{
    public const int RETURN_TO_LOBBY = 1;
    public const int AFTER_BONUS_WHEEL = 3;
}

public static class AdsTypes
{
    public const int NATIVEX = 0;
    public const int PLAYHAVEN = 1;
    public const int APPLOVIN = 2;
    public const int CHARTBOOST = 3;
}
