using System.IO;
using UnityEngine;
using Xunit;

// The start (issue 15): the online configuration update and the localization fallback. The boot itself is in BootTests.
public class StartTests
{
	// A GameFS folder serving android/configuration_version.bytes and android/configuration.bytes, as the
	// Android build asks for them.
	static string ServeConfiguration(int version, string content)
	{
		string folder = Path.Combine(Path.GetTempPath(), "game-tests", "gamefs-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(folder, "android"));
		File.WriteAllText(Path.Combine(folder, "android", "configuration_version.bytes"), version.ToString());
		File.WriteAllText(Path.Combine(folder, "android", "configuration.bytes"), content);
		return folder;
	}

	static string Settings(string name) { return File.ReadAllText(Path.Combine(TestGame.DataFolder, name)); }

	[Fact]
	public void AHigherServerVersionIsDownloadedToTheSettingsPathAndALowerOneIsNot()
	{
		string bundled = File.ReadAllText(Path.Combine(Resources.Path, "configuration.txt"));

		TestGame.Start();
		PlayerIOClient.PlayerIO.GameFSFolder = ServeConfiguration(7, "server copy");
		Assert.True(GamePlayer.Boot(600));
		Assert.Equal("7", Settings("configuration_version"));
		Assert.Equal("server copy", Settings("configuration"));
		Assert.Equal(7, MainEngine.Configuration.Version);
		// The copy that can't be decrypted falls back to the bundled plain configuration.
		Assert.Equal(4, MainEngine.Levels.GetLevelPack("main").LevelCount);

		TestGame.Start();
		PlayerIOClient.PlayerIO.GameFSFolder = ServeConfiguration(0, "older copy");
		Assert.True(GamePlayer.Boot(600));
		Assert.Equal("1", Settings("configuration_version").Trim());
		Assert.Equal(bundled, Settings("configuration"));
		Assert.Equal(1, MainEngine.Configuration.Version);
	}

	[Fact]
	public void AnUnsupportedLanguageFallsBackToEnglishAndAnUnknownIdIsMarked()
	{
		TestGame.Start();
		Application.systemLanguage = SystemLanguage.Basque;
		Assert.True(GamePlayer.Boot(600));

		Assert.Equal(SystemLanguage.Basque, LocalizationManager.Instance.CurrentLanguage);
		Assert.Equal("Knight", LocalizationManager.String("knight_name"));
		Assert.Equal("SHALLOW CAVES", MainEngine.Levels.GetLevelConfiguration("main", 0).LevelName);
		Assert.Equal("[ID:'NO_SUCH_TEXT' UNKNOWN]", LocalizationManager.String("no_such_text"));
	}
}
