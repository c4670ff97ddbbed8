/// <summary>
/// Int-backed animation steps numbered from zero in declaration order, with None first.
/// </summary>
public enum BonusWheelAnimationAction : int {
	None,
	OpenContainer,
	WaitForResults,
	SpinWheels,
	ShowResult,
	WaitAnimationEnd,
	AnimateHeaderWheel1,
	AnimateHeaderWheel2,
	AnimateHeaderWheel3,
	WaitForUserTap
};
