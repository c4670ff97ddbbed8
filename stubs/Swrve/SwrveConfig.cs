// Stand-in for Swrve's config object behind SwrveComponent.Config.
public class SwrveConfig
{
	public string AppVersion;
	public string UserId;
}
