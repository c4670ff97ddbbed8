// Stand-in for NGUI's UIPanel and UIDrawCall.Clipping: a panel with its clipping mode.
public class UIPanel : UIRect
{
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
}

public class UIDrawCall
{
	public enum Clipping
	{
		None,
	}
}
