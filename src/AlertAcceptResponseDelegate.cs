/// <summary>
/// Callback interface that receives an AcceptAlertResult when accepting an alert succeeds.
/// </summary>
public interface AlertAcceptResponseDelegate {
	void OnAlertAcceptedSuccess( AcceptAlertResult result );
}
