/// <summary>
/// Value type pairing an int running weight with an int array that is null by default.
/// </summary>
public struct PlaceholderSymbolProbabilityDistribution {
	public int 		 runningWeight;
	public int[] 	 placeholderValues;
};
