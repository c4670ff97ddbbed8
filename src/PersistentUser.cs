/// <summary>
/// Value type holding three tokens and a user ID; the constructor defaults tokens to null and
/// userId to "-1", while default(PersistentUser) leaves userId null.
/// </summary>
public struct PersistentUser
{
    public string anonymousToken;
    public string appToken;
    public string userId;
    public string fbToken;

    public PersistentUser(string anonymousToken = null, string appToken = null, string userId = "-1", string fbToken = null)
    {
        this.anonymousToken = anonymousToken;
        this.appToken = appToken;
        this.userId = userId;
        this.fbToken = fbToken;
    }
}
