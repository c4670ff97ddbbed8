/*
 * Error codes; GenericError is unassigned so it is 0, and ConnectionTimeout reuses HTTP's 408.
 */
using UnityEngine;

public static class ErrorTypes
{
    public static int GenericError;
    public static int NullJSON = 1;
    public static int FBUserCancelledLogin = 2;
    public static int FBTokenExpired = 3;
    public static int ConnectionTimeout = 408;
}
