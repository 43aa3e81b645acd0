/*
 * Tests a run: the slow-motion drift while pressing, driving after release, scoring, and camera
 * and lane follow. It also checks what lane generation produces and the train crossing cycle.
 * Items reads a lane's ItemManager list, and Played checks whether any GameManager source with a
 * clip is playing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RunTests
{
    static List<GameObject> Items(GameObject lane)
    {
        return lane.GetComponent<ItemManager>().items;
    }

    static bool Played(GameManager gm, string clip)
    {
        return gm.GetComponents<AudioSource>().Any(source => source.clip.name == clip && source.isPlaying);
    }

    [Fact]
    public void PressingAboveTheCarSlowsTimeAndReleasingDrivesItAcrossLanesThatScore()
    {
        // Seed 9 fixes the random lane layout this run drives across.
        Scene scene = Launch.ToHomeScreen(seed: 9);
        GameManager gm = scene.gm;
        Vector3 cameraStart = Camera.main.transform.position;
        Input.Press(540, 1300);
        Engine.Step(3);
        // Holding the press sets time scale to 0.07 and puts the car in DRIFTING with its arrow
        // shown.
        Assert.Equal(0.07f, Time.timeScale);
        Assert.Equal(GameManager.GAME_MODE.RUNNING, gm.mode);
        Assert.Equal(PlayerController.PlayerMode.DRIFTING, gm.player.mode);
        Assert.True(gm.player.arrow.activeSelf);
        Assert.False(gm.buttonContainer.activeSelf);
        Input.Release();
        Engine.Step(1);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(PlayerController.PlayerMode.RUNNING, gm.player.mode);
        Assert.False(gm.player.arrow.activeSelf);

        float difficulty = gm.difficulty;
        Engine.Step(120);
        Assert.Equal(PlayerController.PlayerMode.RUNNING, gm.player.mode);
        Vector3 velocity = gm.player.GetComponent<Rigidbody>().velocity;
        // The car drives at a speed of about 5.
        Assert.InRange(velocity.magnitude, 4.9f, 5.01f);
        Assert.True(gm.player.transform.position.z > 6);
        float heading = gm.player.transform.rotation.eulerAngles.y;
        // A heading between 300 and 360 degrees leans left. Velocity's atan2(x, z) equals heading
        // minus 360, so the car moves the way it faces.
        Assert.InRange(heading, 300, 360);
        Assert.Equal(heading - 360, Mathf.Atan2(velocity.x, velocity.z) * Mathf.Rad2Deg, 0);
        Assert.True(Camera.main.transform.position.z > cameraStart.z + 6);
        Assert.False(gm.logo.activeSelf);
        // Lanes extend at least 7.5 units past the car.
        Assert.True(gm.lanes.Last().transform.position.z - gm.player.transform.position.z >= 7.5f);
        // The score is lanes behind the car plus one, minus two; for example, 5 lanes behind gives
        // 6 - 2 = 4.
        int passed = gm.lanes.Count(lane => lane.transform.position.z < gm.player.transform.position.z) + 1;
        Assert.Equal(passed - 2, gm.currentLaneScore);
        Assert.Equal(gm.currentLaneScore.ToString(), gm.txtCurrentScore.text);
        Assert.True(gm.difficulty > difficulty);
    }

    [Fact]
    public void LanesAreGeneratedWithTheirTrafficItemsAndGold()
    {
        Scene scene = Launch.ToHomeScreen();
        for (int i = 0; i < 12; i++)
        {
            scene.gm.GenerateNextLane();
        }
        // Seed 1's first 12 generated lanes include no median.
        Assert.DoesNotContain(scene.gm.lanes, lane => lane.CompareTag("Median"));

        scene = Launch.Start(seed: 2);
        GameManager gm = scene.gm;
        // With the intro marked done, the first lane is spawnZone, whereas a fresh launch starts
        // on spawnOne.
        PlayerPrefs.SetInt("done intro", 1);
        Engine.Step(350);
        Assert.Same(gm.spawnZone.gameObject, gm.lanes[0]);
        gm.player.GetComponent<Rigidbody>().isKinematic = true;
        gm.difficulty = 0.2f;
        HashSet<string> seen = new HashSet<string>();
        GameObject last = gm.lanes.Last();
        for (int z = 0; z < 60; z++)
        {
            // The car is kinematic and 20 units to the side, moving one unit of z per step to
            // drive generation without hitting anything.
            gm.player.transform.position = new Vector3(-20, 0, z);
            float difficulty = gm.difficulty;
            Engine.Step(1);
            int index = gm.lanes.IndexOf(last) + 1;
            // Difficulty rises by 0.001 per lane generated this step; for example, two new lanes
            // add 0.002.
            Assert.Equal(difficulty + 0.001f * (gm.lanes.Count - index), gm.difficulty, 4);
            for (; index < gm.lanes.Count; index++)
            {
                GameObject lane = gm.lanes[index];
                List<GameObject> items = Items(lane);
                seen.Add(lane.tag);
                seen.UnionWith(items.Select(item => item.name.Replace("(Clone)", "")));
                // Each new lane sits exactly one unit past the previous one.
                Assert.Equal(gm.lanes[index - 1].transform.position.z + 1, lane.transform.position.z, 3);
                if (lane.CompareTag("Road"))
                {
                    List<GameObject> cars = items.Where(item => item.GetComponent<Car>() != null).ToList();
                    Assert.NotEmpty(cars);
                    // All cars on a road face one direction. A road has a separator exactly when
                    // the lane before it is also a road.
                    Assert.Single(cars.Select(car => System.Math.Round(car.transform.rotation.eulerAngles.y)).Distinct());
                    Assert.Equal(gm.lanes[index - 1].CompareTag("Road"), lane.GetComponent<OneLaneRoadController>().seperator != null);
                }
                else if (lane.CompareTag("River"))
                {
                    // A river's non-gold items are either all leaves or all something else.
                    Assert.Single(items.Where(item => item.GetComponent<Gold>() == null).Select(item => item.name.StartsWith("Leaf")).Distinct());
                }
                else if (lane.CompareTag("Median"))
                {
                    Assert.Contains(items, item => item.name.StartsWith("tree") || item.name.StartsWith("rock"));
                }
                foreach (GameObject gold in items.Where(item => item.GetComponent<Gold>() != null))
                {
                    // Gold spawns within x of ±14.6.
                    Assert.InRange(gold.transform.position.x, -14.6f, 14.6f);
                }
            }
            last = gm.lanes.Last();
        }
        // Within 60 lanes every listed lane tag and item name must appear.
        Assert.Empty(new[] { "Road", "River", "Median", "TrainTrack", "semi truck", "moving truck", "gold", "Leaf", "Log1", "tree1", "rock" }.Except(seen));
    }

    [Fact]
    public void TrainsComeEvery5To30SecondsWithCrossingLightsAndTheBell()
    {
        Scene scene = Launch.ToHomeScreen();
        GameManager gm = scene.gm;
        GameObject track = gm.om.GetObjectByTag("train track");
        track.transform.position = new Vector3(0, 0, 30);
        track.SetActive(true);
        track.GetComponent<TrainTrack>().Reset();
        track.GetComponent<TrainTrack>().Run(0.5f);
        Engine.Step(1);
        TrafficGenerator traffic = track.GetComponent<TrafficGenerator>();
        float wait = traffic.spawns[0].nextSpawnTime - traffic.spawns[0].currentTime;
        // The first train is due within 15.25 seconds, plus 0.1 of slack.
        Assert.InRange(wait, 0, 15.25f + 0.1f);
        Crossing crossing = track.GetComponentInChildren<Crossing>();
        MeshRenderer left = crossing.leftLightOn.GetComponent<MeshRenderer>(), right = crossing.rightLightOn.GetComponent<MeshRenderer>();
        bool rang = false, alternated = false, together = false;
        // Steps up to 1600 times, stopping once a train is on the track with both lights lit.
        for (int i = 0; i < 1600 && !together; i++)
        {
            Engine.Step(1);
            rang |= track.GetComponent<AudioSource>().isPlaying;
            alternated |= left.enabled != right.enabled;
            together |= Items(track).Count > 0 && left.enabled && right.enabled;
        }
        Assert.True(rang);
        Assert.True(alternated);
        Assert.True(together);
        float next = traffic.spawns[0].nextSpawnTime - traffic.spawns[0].currentTime;
        // The next train is due 5 to 15.25 seconds out, offset by 10/40 = 0.25, with 0.1 slack
        // below.
        Assert.InRange(next, 10f / 40 + 5 - 0.1f, 10f / 40 + 15.25f);
    }
}
