/*
 * Boots the test game and checks it ends initialized on the main menu, with the level pack,
 * equipment and progress data loaded and the configuration version file on disk.
 */
using System.IO;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootReachesTheMainMenuWithConfigurationAndProgressLoaded()
	{
		TestGame.Boot();
		Assert.Equal(MainEngineState.Initialized, MainEngine.EngineState);
		Assert.True(MainEngine.MainMenuSceneData.IsActive);
		Assert.Equal(4, MainEngine.Levels.GetLevelPack("main").LevelCount);
		Assert.NotNull(MainEngine.Equipments.GetBasicGearForClassAndSlot(HeroClass.Magic, EquipmentSlot.Head));
		Assert.True(MainEngine.PlayerProgress.UnlockedEquipment.Count > 0);
		Assert.True(File.Exists(Path.Combine(TestGame.DataFolder, "configuration_version")));
	}
}
