// Stand-in for NGUI's NGUITools: adding prefab copies under a parent, activation, parent search, the camera of a layer.
using UnityEngine;

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}

	public static void SetActive(GameObject go, bool state)
	{
		go.SetActive(state);
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T found = t.GetComponent<T>();
			if (found != null)
				return found;
		}
		return null;
	}

	// The UI camera is the one that sits on the layer it draws; only the first active camera is looked at.
	public static Camera FindCameraForLayer(int layer)
	{
		return Player.ActiveComponents<Camera>().Find(camera => camera.gameObject.layer == layer);
	}
}
