/// <summary>
/// Profile update callbacks, with success carrying a ProfileResponse and failure carrying an error
/// string.
/// </summary>
public interface ProfileResponseChangeDelegate {
	void OnProfileResponseSuccessfulUpdate( ProfileResponse response );
	void OnProfileResponseFailedUpdate( string error );
}
