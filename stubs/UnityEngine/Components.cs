// Stand-in for Unity's light components and assets: Collider, ParticleSystem, AnimationCurve, TextAsset.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
	}

	public sealed class ParticleSystem : Component
	{
		public bool enableEmission = true;
	}

	// A blank asset: nothing ships a text asset here.
	public sealed class TextAsset : Object
	{
		public byte[] bytes
		{
			get { return new byte[0]; }
		}
	}

	// A blank curve: nothing builds one here.
	[Serializable]
	public class AnimationCurve
	{
		public float Evaluate(float time)
		{
			return 0f;
		}
	}
}
