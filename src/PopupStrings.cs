/// <summary>
/// Value type bundling a popup's content and button text with content and title image strings; the
/// constructor takes all four and stores them unchanged.
/// </summary>
public struct PopupStrings
{
    public string contentText;
    public string buttonText;
    public string contentImage;
    public string titleImage;

    public PopupStrings(string contentText, string buttonText, string contentImage, string titleImage)
    {
        this.contentText = contentText;
        this.buttonText = buttonText;
        this.contentImage = contentImage;
        this.titleImage = titleImage;
    }
}
