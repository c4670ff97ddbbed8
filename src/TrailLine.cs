using UnityEngine;

/// <summary>
/// A win line drawn as a trail: StartAnimation moves it along its path from the first point to the
/// last in half a second.
/// </summary>
public class TrailLine : MonoBehaviour {
	private const float DURATION = 0.5f;

	private Vector3[] path;
	private float progress = 1f;

	public void SetPath(Vector3[] points) {
		path = points;
		transform.position = path[0];
	}

	public void StartAnimation() {
		progress = 0f;
		transform.position = path[0];
	}

	void Update() {
		if (progress >= 1f) {
			return;
		}
		progress = Mathf.Min(progress + Time.deltaTime / DURATION, 1f);
		// The progress is spread evenly over the segments, e.g. 0.5 on a 7-point path is point 3.
		float position = progress * (path.Length - 1);
		int segment = Mathf.Min(Mathf.FloorToInt(position), path.Length - 2);
		transform.position = path[segment] + (path[segment + 1] - path[segment]) * (position - segment);
	}
}
