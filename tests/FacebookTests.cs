/*
 * Drives the MyFB component through host command lines and checks the results: coins saved in
 * PlayerPrefs, the logged-in user id, the friend and life lists, Graph API scores and pictures.
 * Say feeds answers to Facebook's dialogs through standard input, and Publish builds on it to
 * start a fresh publish login. Each test starts on the scene that the OnScene constructor builds,
 * followed by a logout.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using UnityEngine;
using Xunit;

public class FacebookTests : OnScene
{
    /// <summary>
    /// Looked up by name on every use, so after a level load it returns whatever object is then
    /// named FB.
    /// </summary>
    static MyFB fb => Find<MyFB>("FB");

    /// <summary>
    /// The OnScene constructor runs before this body, so the logout happens on the freshly started
    /// scene and no login carries over from an earlier test.
    /// </summary>
    public FacebookTests() { FB.LogOut(); }

    // Runs a host line, answering Facebook's dialogs with these lines.
    static void Say(string answers, string line)
    {
        // The first answer token becomes the user id and the second the name: answering "L1 Lou"
        // makes Uid L1.
        Console.SetIn(new StringReader(answers));
        Host.Run(line);
    }

    static void Publish(string who, int level)
    {
        // Logging out first makes the publish login start anew with the given user, even if
        // someone is already logged in.
        Host.Run("FB FBLogOut");
        Say(who, "FB FBLoginWithPublish " + level);
    }

    static int Coins => PlayerPrefs.GetInt("coins");

    [Fact]
    public void MyFBSurvivesALevelLoadAndTheNewCopyDestroysItself()
    {
        var first = fb;
        Host.Run("buy buyOnLoad");
        // Loading the Buy level keeps the same instance alive and leaves exactly one object named
        // FB.
        Assert.Same(first, MyFB.instance);
        Assert.True(first != null);
        Assert.Single(GameObject.all, g => g.name == "FB");
    }

    [Fact]
    public void OnlyTheFirstSuccessfulLoginEverGivesCoins()
    {
        // An empty answer gives no login and no coins, and a later login as another user keeps the
        // total at 100, so the reward is not paid twice.
        Say("", "FB FBLogin coins 100");
        Assert.Equal(0, Coins);
        Say("L1 Lou", "FB FBLogin coins 100");
        Assert.Equal((100, "L1"), (Coins, MyFB.Uid));
        Host.Run("FB FBLogOut");
        Say("L2 Max", "FB FBLogin coins 100");
        Assert.Equal((100, "L2"), (Coins, MyFB.Uid));
    }

    [Fact]
    public void PublishLoginPostsTheLevelGetsScoredFriendsAndTheLifeObject()
    {
        // The field is private and static, so it is read and reset through reflection.
        var objectid = typeof(MyFB).GetField("objectid", BindingFlags.NonPublic | BindingFlags.Static);
        Publish("P1 Pia", 4);
        Host.Run("FB FBLogOut");
        // A plain login rather than a publish one, and the assertions show P2 never enters the
        // friend list.
        Say("P2 Pam", "FB FBLogin coins 0");
        // After this reset, the third publish login is expected to leave a fifteen-digit value in
        // the field.
        objectid.SetValue(null, "");
        Publish("P3 Poe", 9);

        Assert.Contains(fb.FBFriendList, f => (f.id, f.name, f.level) == ("P1", "Pia", 4));
        Assert.DoesNotContain(fb.FBFriendList, f => f.id == "P2");
        Assert.Matches("^[0-9]{15}$", (string)objectid.GetValue(null));
        string scores = null;
        // P3 published at level 9, so the Graph API returns 9 as its only score.
        FB.API("P3/scores", HttpMethod.GET, r => scores = r.RawResult);
        Assert.Equal("{\"data\":[{\"score\":9}]}", scores);
    }

    [Fact]
    public void ShareAndInviteGiveCoinsOnlyOnSuccess()
    {
        const string share = "FB FBShare http://x.org/game http://x.org/p.png Game Caption Description ";
        Say("y", share + "coins 5");
        Assert.Equal(0, Coins);
        Say("S1 Sue", "FB FBLogin coins 0");
        Say("y", share + "coins 5");
        // The accepted share and the declined share together bring the total only to 5, so just
        // one of them paid, and accepting again makes 10.
        Say("n", share + "S2 coins 5");
        Assert.Equal(5, Coins);
        Say("y", share + "S2 coins 5");
        Assert.Equal(10, Coins);
        // An empty answer pays nothing, while answering with a friend id pays the 20.
        Say("", "FB FBInvite Join Invite coins 20");
        Assert.Equal(10, Coins);
        Say("S9", "FB FBInvite Join Invite coins 20");
        Assert.Equal(30, Coins);
    }

    [Fact]
    public void LivesAskedAndSentReachTheFriendUntilDeleted()
    {
        Publish("A1 Abe", 1);
        Publish("A2 Ada", 1);
        // Ada, who logged in last, asks Abe for a life and sends him one, and Al sends him one
        // after a plain login.
        Say("A1", "FB FBAskLife \"Need a life\" Lives");
        Host.Run("FB FBSendLife A1 \"\" \"A life\" Lives");
        Host.Run("FB FBLogOut");
        Say("A3 Al", "FB FBLogin coins 0");
        Host.Run("FB FBSendLife A1 \"\" \"A life\" Lives");
        // Abe logs in again without a name, and only Ada's two requests reach him, not Al's.
        Publish("A1", 1);

        Host.Run("FB FBCheckNotification");
        Assert.Equal(new[] { ("A2", "Ada", "askfor"), ("A2", "Ada", "send") }, fb.FBLifeList.Select(l => (l.userid, l.name, l.action_type)));
        // Deleting by id removes only the ask, and deleting with no id clears the rest. The test
        // empties the list itself before each check, so each assertion sees only that check's
        // results.
        Host.Run("FB FBDeleteResult " + fb.FBLifeList[0].id);
        fb.FBLifeList.Clear();
        Host.Run("FB FBCheckNotification");
        Assert.Equal("send", Assert.Single(fb.FBLifeList).action_type);
        Host.Run("FB FBDeleteResult");
        fb.FBLifeList.Clear();
        Host.Run("FB FBCheckNotification");
        Assert.Empty(fb.FBLifeList);
    }

    [Fact]
    public void GetLevelReadsAFriendsNewLevel()
    {
        Publish("G1 Gus", 2);
        Publish("G2 Gia", 5);
        // The index is taken before Gus republishes at level 6, and FBGetLevel is told which entry
        // to update.
        int i = fb.FBFriendList.FindIndex(f => f.id == "G1");
        Publish("G1", 6);
        Host.Run("FB FBGetLevel G1 " + i);
        Assert.Equal(6, fb.FBFriendList[i].level);
    }

    [Fact]
    public void PicturesFillATextureASpriteAndAMaterial()
    {
        Say("C1 Cy", "FB FBLogin coins 0");
        var material = new Material();
        // The coroutine is started directly to fill a material, while the host lines fill the
        // named UITexture and SpriteRenderer, and each result must be 210 by 210.
        fb.StartCoroutine(fb.FBGetPicture("C1", material));
        Host.Run("FB FBGetPicture C1 avatar");
        Host.Run("FB FBGetPicture C1 avatarSprite");
        foreach (var texture in new[] { Find<UITexture>("avatar").mainTexture, Find<SpriteRenderer>("avatarSprite").sprite.texture, material.mainTexture })
            Assert.Equal((210, 210), (texture.width, texture.height));
    }
}
