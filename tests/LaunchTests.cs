/*
 * Launches, steps 300 frames, and checks the home screen's starting state: the spawn lane, the
 * lanes ahead, zeroed texts, music, pool and skin counts, and sound level 2. After 50 more steps,
 * the button container is shown and has slid to y 0.
 */
using UnityEngine;
using Xunit;

public class LaunchTests
{
    [Fact]
    public void LaunchReachesTheHomeScreenWithTheSpawnLaneAndLanesAhead()
    {
        Scene scene = Launch.Start();
        GameManager gm = scene.gm;
        Engine.Step(300);

        Assert.Equal(GameManager.GAME_MODE.HOME_SCREEN, gm.mode);
        Assert.Equal(PlayerController.PlayerMode.WAITING, gm.player.mode);
        Assert.Same(gm.spawnOne.gameObject, gm.lanes[0]);
        Assert.True(gm.lanes.Count > 4);
        Assert.Equal("0", gm.txtGoldAmount.text);
        Assert.Equal("BEST 0", gm.txtBest.text);
        Assert.True(gm.music.isPlaying);
        // The moving truck pool holds 30 objects.
        Assert.Equal(30, gm.om.GetObjectCount("moving truck"));
        Assert.Equal(5, gm.skins.Count);
        Assert.Equal(2, PlayerPrefs.GetInt("sound level"));
        Assert.True(gm.logo.activeSelf);
        Engine.Step(50);
        Assert.True(gm.buttonContainer.activeSelf);
        Assert.Equal(0, gm.buttonContainer.GetComponent<RectTransform>().anchoredPosition.y, 1);
    }
}
