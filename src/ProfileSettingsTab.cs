/// <summary>
/// Profile settings tabs where None is minus one, Profile is zero and Settings is implicitly one.
/// </summary>
public enum ProfileSettingsTab {
	None	= -1,
	Profile	= 0,
	Settings		
}
