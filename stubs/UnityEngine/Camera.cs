// Stand-in for Unity's UnityEngine.Camera: a component with a field of view; it renders nothing.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60f;
	}
}
