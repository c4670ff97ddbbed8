// Stand-in for Unity's UnityEngine.Color and ColorUtility: RGBA floats, "#RRGGBB[AA]" parsing.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1f)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white
		{
			get { return new Color(1, 1, 1, 1); }
		}

		public static Color black
		{
			get { return new Color(0, 0, 0, 1); }
		}
	}

	public static class ColorUtility
	{
		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			color = Color.white;
			string hex = htmlString == null || !htmlString.StartsWith("#") ? "" : htmlString.Substring(1);
			// Only #RRGGBB and #RRGGBBAA parse here; Unity also takes #RGB, #RGBA and colour
			// names.
			if (hex.Length != 6 && hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, null, out uint v))
				return false;
			if (hex.Length == 6)
				v = v << 8 | 0xFF;
			color = new Color((v >> 24) / 255f, (v >> 16 & 0xFF) / 255f, (v >> 8 & 0xFF) / 255f, (v & 0xFF) / 255f);
			return true;
		}
	}
}
