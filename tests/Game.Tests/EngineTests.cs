using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EngineTests
{
	public EngineTests()
	{
		Player.Reset();
		Player.DataFolder = System.IO.Directory.CreateTempSubdirectory("game-tests").FullName;
	}

	[Fact]
	public void LevelsReplyIsParsedByLevelNumber()
	{
		Levels levels = new Levels("{\"Status\":1,\"Error\":null,\"Data\":{\"Levels\":[{\"Name\":\"One\",\"FromXP\":0,\"UpToXP\":500,\"Number\":1,\"WheelMultiplier\":1,\"BetSteps\":\"1,5\"},{\"Name\":\"Two\",\"FromXP\":500,\"UpToXP\":1500,\"Number\":2,\"WheelMultiplier\":1.5,\"BetSteps\":\"1,5,10\"}]}}");

		Assert.Equal(2, levels.levelsDictionary.Count);
		Assert.Equal(1500, levels.levelsDictionary[2].toXP);
		Assert.Equal(new float[] { 1, 5, 10 }, levels.levelsDictionary[2].betSteps);
	}

	[Fact]
	public void LoadingContainerFadeFinishesAcrossFramesAndStartsTheLoop()
	{
		LoadingAnimationController loading = new GameObject("Loading").AddComponent<LoadingAnimationController>();

		loading.ShowLoadingContainer(true);
		Assert.False(loading.isAnimationActive);
		Player.RunFor(2f);

		Assert.True(loading.isAnimationActive);
	}
}
