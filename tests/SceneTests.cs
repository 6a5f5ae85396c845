/*
 * Rebuilds the scene before each test, then checks the pause button, the back and shop buttons,
 * the escape key, the spinning ball and effect cleanup by running host lines and waiting simulated
 * time. The tests share static state such as GameObject.all, Time, PlayerPrefs and GUI.drawn, so
 * parallel test runs are turned off for the whole assembly.
 */
using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on a new scene that the host builds, with nothing kept from the last one.</summary>
public abstract class OnScene
{
    /// <summary>
    /// The order matters: the old objects and saved preferences are gone before Host.Start builds
    /// the new scene.
    /// </summary>
    protected OnScene()
    {
        // Iterates over a copy, so the loop does not depend on whether Destroy changes
        // GameObject.all.
        foreach (var g in GameObject.all.ToArray())
            UnityEngine.Object.Destroy(g);
        Time.timeScale = 1;
        PlayerPrefs.DeleteAll();
        Host.Start();
    }

    protected static T Find<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }
}

public class SceneTests : OnScene
{
    [Fact]
    public void PauseStopsTimeAndResumeUnblocksShootingAQuarterSecondLater()
    {
        var pause = Find<buttonPause>("pauseButton");
        Host.Run("pauseButton OnPause");
        Assert.Equal(0, Time.timeScale);
        Assert.True(pause.pause.activeSelf && pause.black.activeSelf);
        // Shooting is blocked while paused, stays blocked 0.2 seconds after resume, and is
        // unblocked by 0.26 seconds.
        Assert.False(buttonPause._shootPause);

        Host.Run("pauseButton OnResume");
        Assert.Equal(1, Time.timeScale);
        Assert.False(pause.pause.activeSelf || pause.black.activeSelf);
        Host.Run("wait 0.2");
        Assert.False(buttonPause._shootPause);
        Host.Run("wait 0.06");
        Assert.True(buttonPause._shootPause);
    }

    [Fact]
    public void HomeRestoresTimeAndLoadsMainPage()
    {
        var old = GameObject.Find("pauseButton");
        Host.Run("pauseButton OnPause");
        Host.Run("pauseButton OnHome");
        Assert.Equal(1, Time.timeScale);
        Assert.True(buttonPause._pause);
        Assert.Equal("mainPage", Application.loadedLevelName);
        // The button from before the load now compares equal to null.
        Assert.True(old == null);
    }

    [Theory]
    [InlineData("OnBack", 5f)]
    [InlineData("OnBuyBack", 10.5f)]
    public void BackSlidesAwayAndLoadsLevelPageBehindALoadingButton(string method, float y)
    {
        var anim = GameObject.Find("BuyAnim");
        Host.Run("back " + method);
        Assert.InRange(anim.transform.position.x, 0.1f, 19.5f);
        // x over y must equal 19.5 over the target y, so the object sits on the line from the
        // origin toward (19.5, y), and for OnBack that ratio is 19.5 / 5 = 3.9.
        Assert.Equal(19.5f / y, anim.transform.position.x / anim.transform.position.y, 3);
        Host.Run("wait 0.06");
        // Nothing is drawn at 0.06 seconds. By 0.08 one full-screen Loading... button appears with
        // a font a tenth of the screen width, and mainPage is still loaded. By 0.10 levelPage is
        // loaded, the moving object is gone and nothing is drawn.
        Assert.Empty(GUI.drawn);

        Host.Run("wait 0.02");
        var (position, text) = Assert.Single(GUI.drawn);
        Assert.Equal(("Loading...", Screen.width, Screen.height), (text, (int)position.width, (int)position.height));
        Assert.Equal(Screen.width / 10, GUI.skin.button.fontSize);
        Assert.Equal("mainPage", Application.loadedLevelName);

        Host.Run("wait 0.02");
        Assert.Equal("levelPage", Application.loadedLevelName);
        Assert.True(anim == null);
        Assert.Empty(GUI.drawn);
    }

    [Fact]
    public void ShopBackAndShopLoadAtOnce()
    {
        Host.Run("back OnShopBack");
        Assert.Equal("levelPage", Application.loadedLevelName);
        Host.Run("buy buyOnLoad");
        Assert.Equal("Buy", Application.loadedLevelName);
    }

    [Fact]
    public void EscapeQuits()
    {
        bool quit = false;
        Action onQuit = () => quit = true;
        // The handler is removed again so that it does not outlive this test.
        Application.quitting += onQuit;
        Host.Run("key escape");
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void BallSpins190DegreesASecondAboutX()
    {
        var ball = GameObject.Find("ball").transform;
        // A rotation by θ about X has quaternion x = sin(θ/2) and w = cos(θ/2), so 2·atan2(x, w)
        // gives back θ, here converted to degrees.
        Func<double> angle = () => 2 * Math.Atan2(ball.rotation.x, ball.rotation.w) * 180 / Math.PI;
        double before = angle();
        Host.Run("wait 1");
        // Adding 720 keeps the difference positive before the modulo: going from 170° to 0° gives
        // (0 − 170 + 720) % 360 = 190.
        Assert.Equal(190, (angle() - before + 720) % 360, 1);
        Assert.Equal((0f, 0f), (ball.rotation.y, ball.rotation.z));
    }

    [Fact]
    public void EffectIsDestroyedOrOnlyDeactivatedOnceItsParticlesDie()
    {
        var spark = GameObject.Find("spark");
        var puff = GameObject.Find("puff");
        // Both effects are still alive at 0.9 seconds, and by 1.6 the spark object is destroyed
        // while the puff only goes inactive.
        Host.Run("wait 0.9");
        Assert.True(spark != null && spark.activeSelf && puff.activeSelf);
        Host.Run("wait 0.7");
        Assert.True(spark == null);
        Assert.False(puff == null || puff.activeSelf);
    }
}
