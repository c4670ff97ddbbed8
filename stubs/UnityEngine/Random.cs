// Stand-in for Unity's UnityEngine.Random: Range(int,int) with an exclusive max, seedable through Player.RandomSeed.
namespace UnityEngine
{
	public static class Random
	{
		internal static System.Random generator = new System.Random();

		public static int Range(int min, int max)
		{
			return min >= max ? min : generator.Next(min, max);
		}
	}
}
