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
        Assert.Equal("1.0.0 0000", Object.FindObjectOfType<MainSceneUI>().versionText.text);
        Assert.NotNull(Object.FindObjectOfType<LoginInfo>());
        Object.FindObjectOfType<MainSceneUI>().StartVsAi();
        Assert.True(Frame.RunUntil(() => SceneManager.GetActiveScene().name == "battleboard", 600));
    }
}
