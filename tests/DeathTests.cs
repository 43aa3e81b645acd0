/*
 * Covers the ways a run ends, plus collecting a coin. Each test starts a run with Launch.Running,
 * changes the scene, and advances with Engine.Step. It then checks the player's mode, the pools,
 * the GameManager's sounds, the saved prefs and the UI. Place takes the next pooled object for a
 * tag, moves it and switches it on, so a car or river appears where the test needs it. The step
 * counts matter: the assertions describe the state at those exact frames.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DeathTests
{
    /// <summary>
    /// Does not reset the pooled object's own state, so callers call Reset where the test needs it.
    /// </summary>
    static GameObject Place(GameManager gm, string pool, Vector3 position)
    {
        GameObject item = gm.om.GetObjectByTag(pool);
        item.transform.position = position;
        item.SetActive(true);
        return item;
    }

    [Fact]
    public void HittingACarExplodesSavesTheBestScoreAndShowsTheNotice()
    {
        Scene scene = Launch.Running();
        GameManager gm = scene.gm;
        // 1.2 units ahead along z, directly in the car's path.
        Vector3 ahead = gm.player.transform.position + new Vector3(0, 0, 1.2f);
        GameObject car = Place(gm, "wagon", ahead);
        car.GetComponent<Car>().Run(0, 1);
        // The score is set directly so the saved best can be checked as exactly 7.
        gm.currentLaneScore = 7;
        Engine.Step(10);

        Assert.Equal(PlayerController.PlayerMode.DEAD, gm.player.mode);
        Assert.True(gm.player.explosionMark.activeSelf);
        Assert.False(gm.player.skinContainer.activeSelf);
        Assert.True(gm.GetComponents<AudioSource>().First(source => source.clip.name == "death").isPlaying);
        // Draws 199 objects from the smoke pool and counts the active ones; more than 10 means the
        // explosion emitted a burst of smoke.
        Assert.True(Enumerable.Range(0, 199).Select(i => gm.om.GetObjectByTag("smoke")).Count(smoke => smoke.activeSelf) > 10);
        // Dying also records the intro as done.
        Assert.Equal(1, PlayerPrefs.GetInt("done intro"));
        Assert.Equal(7, PlayerPrefs.GetInt("best score"));
        Assert.Equal("BEST 7", gm.txtBest.text);
        // The notice is delayed: it is hidden after 10 steps and shown only after 80 more.
        Assert.False(gm.notice.gameObject.activeSelf);
        Engine.Step(80);
        Assert.True(gm.notice.gameObject.activeSelf);
    }

    [Fact]
    public void DrivingIntoWaterSplashesSinksTheCarAndEndsTheRun()
    {
        Scene scene = Launch.Running();
        GameManager gm = scene.gm;
        // The best score starts at 3, above the current 2. The score is raised to 5 while the car
        // sinks, so the final saved 5 reflects the score when dying ends, not at the splash.
        PlayerPrefs.SetInt("best score", 3);
        gm.currentLaneScore = 2;
        GameObject road = gm.lanes[1];
        // Stops the road's components before the river takes its place.
        road.BroadcastMessage("Stop");
        GameObject river = Place(gm, "river", road.transform.position);
        river.GetComponent<River>().Reset();
        // The river must also replace the entry in lanes, or the game would still treat lane 1 as
        // road.
        gm.lanes[1] = river;
        Engine.Step(70);

        // After 70 steps the car has splashed but is still sinking, so it is DYING rather than
        // DEAD.
        Assert.Equal(PlayerController.PlayerMode.DYING, gm.player.mode);
        Assert.True(gm.GetComponents<AudioSource>().First(source => source.clip.name == "splash").isPlaying);
        Assert.Equal(19, Enumerable.Range(0, 19).Select(i => gm.om.GetObjectByTag("water splash")).Count(splash => splash.activeSelf));
        gm.currentLaneScore = 5;
        Engine.Step(40);
        // After 40 more steps the car is below y -3, dead, and its rigidbody is kinematic.
        Assert.True(gm.player.transform.position.y < -3);
        Assert.Equal(PlayerController.PlayerMode.DEAD, gm.player.mode);
        Assert.True(gm.player.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(5, PlayerPrefs.GetInt("best score"));
        Assert.True(gm.notice.gameObject.activeSelf);
    }

    [Fact]
    public void OldLanesAreDroppedAndFallingBehindTheOldestExplodes()
    {
        Scene scene = Launch.Running();
        GameManager gm = scene.gm;
        GameObject spawn = gm.lanes[0];
        // Kinematic, so the positions written below are not overridden by physics.
        gm.player.GetComponent<Rigidbody>().isKinematic = true;
        // Moves one unit per step to z 14, letting lanes be generated ahead and dropped behind.
        for (int z = 1; z <= 14; z++)
        {
            gm.player.transform.position = new Vector3(0, 0, z);
            Engine.Step(1);
        }
        Assert.DoesNotContain(spawn, gm.lanes);
        Assert.False(spawn.activeSelf);
        // The lanes kept span at least from z 5 (14 - 9) to z 21.5 (14 + 7.5).
        Assert.True(gm.lanes[0].transform.position.z >= 14 - 9);
        Assert.True(gm.lanes.Last().transform.position.z >= 14 + 7.5f);
        Assert.NotEqual(PlayerController.PlayerMode.DEAD, gm.player.mode);

        // One unit behind the oldest remaining lane counts as falling behind and explodes the car.
        gm.player.transform.position = new Vector3(0, 0, gm.lanes[0].transform.position.z - 1);
        Engine.Step(1);
        Assert.Equal(PlayerController.PlayerMode.DEAD, gm.player.mode);
        Assert.True(gm.player.explosionMark.activeSelf);
    }

    [Fact]
    public void DrivingThroughACoinCollectsItOnce()
    {
        Scene scene = Launch.Running();
        GameManager gm = scene.gm;
        GameObject gold = gm.om.GetObjectByTag("gold");
        gold.GetComponent<Gold>().Reset();
        // 0.9 ahead and 0.5 up, so the car drives through it within 20 steps.
        gold.transform.position = gm.player.transform.position + new Vector3(0, 0.5f, 0.9f);
        gold.SetActive(true);
        Engine.Step(20);

        Assert.Equal(1, gm.player.goldAmount);
        Assert.Equal(1, PlayerPrefs.GetInt("gold amount"));
        Assert.Equal("1", gm.txtGoldAmount.text);
        // The collider is switched off on pickup, so the coin cannot be counted again while it
        // rises and fades.
        Assert.False(gold.GetComponent<BoxCollider>().enabled);
        Assert.True(gold.GetComponent<AudioSource>().isPlaying);
        Assert.True(gold.transform.position.y > 0.6f);
        // After 50 more steps the coin is deactivated and the count is still 1.
        Engine.Step(50);
        Assert.False(gold.activeSelf);
        Assert.Equal(1, gm.player.goldAmount);
    }
}
