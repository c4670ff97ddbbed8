// Stand-in for Unity's light components and assets: Collider, ParticleSystem, AnimationCurve, TextAsset.
using System;
using System.Text;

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

	public sealed class TextAsset : Object
	{
		private readonly string contents;

		public TextAsset(string text)
		{
			contents = text;
		}

		public byte[] bytes
		{
			get { return Encoding.UTF8.GetBytes(contents); }
		}
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		private readonly Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public float Evaluate(float time)
		{
			if (keys.Length == 0)
				return 0f;
			if (time <= keys[0].time)
				return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time < keys[i].time)
				{
					float s = (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
					return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * s * s * (3 - 2 * s);
				}
			return keys[keys.Length - 1].value;
		}
	}
}
