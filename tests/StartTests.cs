/*
 * Checks startup end to end: after a reset and boot, the main scene shows its version text and
 * login info, and starting a game against the AI reaches the battleboard scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void BootLoadsTheMainSceneWhoseQuickGameOpensTheBattleboard()
    {
        Frame.Reset();
        Host.Boot("http://127.0.0.1:1/");
        Frame.Run(30);
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        var main = Object.FindObjectOfType<MainSceneUI>();
        Assert.Equal("1.0.0 0000", main.versionText.text);
        Assert.NotNull(Object.FindObjectOfType<LoginInfo>());
        main.StartVsAi();
        // The test fails if RunUntil returns false, meaning the scene check never passed within
        // the 600 limit.
        Assert.True(Frame.RunUntil(() => SceneManager.GetActiveScene().name == "battleboard", 600));
    }
}
