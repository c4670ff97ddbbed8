/*
 * Scales the scroll view camera's field of view by the screen's aspect ratio against a base
 * resolution, 1136×640 by default. It recomputes on enable and, when resizeOnUpdate is set,
 * whenever the ratio changes.
 */
using FluffyUnderware.Curvy.Examples;
using UnityEngine;


public class ScrollViewResizer : MonoBehaviour
{
	[SerializeField]
	private Camera scrollViewCamera;
	[SerializeField]
	private int baseWidth					= 1136;
	[SerializeField]
	private int baseHeight					= 640;
	[SerializeField]
	private float correction				= 1.0f;
	[SerializeField]
	private AnimationCurve correctionCurve;
	[SerializeField]
	private bool resizeOnUpdate				= false;

	private float baseFOV   				= 1.0f;

	private float baseAspectRatio			= 1.0f;
	private float currentAspectRatio		= 1.0f;

	private void OnEnable ()
	{
		if(scrollViewCamera != null)
		{
			baseFOV = scrollViewCamera.fieldOfView;

			baseAspectRatio = ((float)baseWidth / (float)baseHeight);
		}
		else
		{
			Debug.LogError("ScrollViewCamera == null");
			return;
		}

		this.ResizeScrollView();
	}

	private void LateUpdate ()
	{
		if(this.resizeOnUpdate && scrollViewCamera != null)
		{
			if(this.IsChanged())
			{
				this.ResizeScrollView();
			}
		}
	}

	private void ResizeScrollView ()
	{
		this.AssignCurrentAspectRatio();

		// Narrower screens widen the view. Against a base of 1136/640 = 1.775, a 4:3 screen
		// (1.333) scales by 1.331, so 30° becomes about 39.9°, which the correction curve's value
		// then multiplies.
		scrollViewCamera.fieldOfView = baseFOV * baseAspectRatio / currentAspectRatio * correctionCurve.Evaluate(currentAspectRatio);
	}

	private bool IsChanged ()
	{
		return !object.Equals(this.currentAspectRatio, (float)Screen.width / (float)Screen.height);
	}

	private void AssignCurrentAspectRatio ()
	{
		this.currentAspectRatio = ((float)Screen.width / (float)Screen.height);
	}
}
