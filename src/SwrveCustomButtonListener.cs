using Swrve.Messaging;

public class SwrveCustomButtonListener: ISwrveCustomButtonListener
{
    /// <summary>
    /// The action string is a raw link, so it goes to the deep-link router instead of being handled
    /// here.
    /// </summary>
    public void OnAction(string customAction)
    {
        //OnAction callback returns links that first has to be processed by DeepLinkingManager.ProcessRequest
        IZSingleton<DeepLinkingManager>.Instance.ProcessRequest(customAction);
    }
}
