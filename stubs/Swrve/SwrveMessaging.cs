// Stand-in for Swrve's Swrve.Messaging namespace: the listener interfaces the game implements and the message format type.
namespace Swrve.Messaging
{
	public interface ISwrveCustomButtonListener
	{
		void OnAction(string customAction);
	}

	public interface ISwrveMessageListener
	{
		void OnShow(SwrveMessageFormat format);
		void OnShowing(SwrveMessageFormat format);
		void OnDismiss(SwrveMessageFormat format);
	}

	public class SwrveMessageFormat
	{
	}
}
