/*
 * Checks driving effects and sounds: the smoke trail, the ice cream truck's notes, cones, bobbing
 * logs and leaves, horns, and car pitch in slow motion. Pool returns every object of a tag by
 * drawing from the pool as many times as it holds. Source finds a GameManager AudioSource by its
 * clip name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EffectsTests
{
    static IEnumerable<GameObject> Pool(GameManager gm, string tag)
    {
        // ToList makes the draws happen once; otherwise each enumeration of the result would draw
        // from the pool again.
        return Enumerable.Range(0, gm.om.GetObjectCount(tag)).Select(i => gm.om.GetObjectByTag(tag)).ToList();
    }

    static AudioSource Source(GameManager gm, string clip)
    {
        // First throws if no source has that clip, so a missing clip fails the test.
        return gm.GetComponents<AudioSource>().First(source => source.clip.name == clip);
    }

    [Fact]
    public void DrivingLeavesASmokeTrailAndTheIceCreamTruckDropsNotes()
    {
        Scene scene = Launch.Running("IceCreamTruck");
        Engine.Step(15);
        Assert.Contains(Pool(scene.gm, "smoke"), smoke => smoke.activeSelf);
        // With the IceCreamTruck skin, exactly one note is active after 15 steps.
        GameObject note = Assert.Single(Pool(scene.gm, "note"), n => n.activeSelf);
        float y = note.GetComponent<Note>().inner.transform.localPosition.y;
        Engine.Step(5);
        // The note's inner object moves over 5 steps, so it bobs.
        Assert.NotEqual(y, note.GetComponent<Note>().inner.transform.localPosition.y);

        // A fresh launch with the default skin drops no notes.
        scene = Launch.Running();
        Engine.Step(15);
        Assert.DoesNotContain(Pool(scene.gm, "note"), n => n.activeSelf);
    }

    [Fact]
    public void ACarHitsAConeThatFliesOffWithItsSound()
    {
        Scene scene = Launch.Running();
        GameManager gm = scene.gm;
        GameObject cone = gm.om.GetObjectByTag("cone");
        cone.GetComponent<Cone>().Reset();
        // Slightly left, 0.3 up and 0.8 ahead, so the car clips the cone.
        cone.transform.position = gm.player.transform.position + new Vector3(-0.3f, 0.3f, 0.8f);
        cone.SetActive(true);
        Engine.Step(10);
        Assert.True(cone.GetComponent<AudioSource>().isPlaying);
        // The cone counts as launched if it has risen above 1 or moves faster than 5.
        Assert.True(cone.transform.position.y > 1 || cone.GetComponent<Rigidbody>().velocity.magnitude > 5);
        // Hitting a cone does not kill the player.
        Assert.NotEqual(PlayerController.PlayerMode.DEAD, gm.player.mode);
    }

    [Fact]
    public void LogsAndLeavesBounceWhenDrivenOnWithTheirSounds()
    {
        foreach (string kind in new[] { "log1", "leaf" })
        {
            Scene scene = Launch.Running();
            GameManager gm = scene.gm;
            GameObject floating = gm.om.GetObjectByTag(kind);
            // The leaf is raised 0.5 and both are turned 90 degrees about y, lying across the
            // path.
            floating.transform.position = gm.player.transform.position + new Vector3(-0.4f, kind == "leaf" ? 0.5f : 0, 1f);
            floating.transform.rotation = Quaternion.Euler(0, 90, 0);
            floating.SetActive(true);
            GameObject inner = kind == "leaf" ? floating.GetComponent<Leaf>().inner : floating.GetComponent<Log>().inner;
            float rest = inner.transform.localPosition.y;
            bool dipped = false;
            // Sampled every step for 40 steps: the inner object must dip more than 0.1 below rest
            // at some point and settle back to rest, to 2 decimals.
            for (int i = 0; i < 40; i++)
            {
                Engine.Step(1);
                dipped |= inner.transform.localPosition.y < rest - 0.1f;
            }
            Assert.True(dipped);
            Assert.Equal(rest, inner.transform.localPosition.y, 2);
            // A log plays any one of three wood clips; a leaf has its own clip.
            Assert.True(kind == "leaf" ? Source(gm, "leaf").isPlaying : new[] { "wood1", "wood2", "wood3" }.Any(wood => Source(gm, wood).isPlaying));
        }
    }

    [Fact]
    public void NearbyRoadsHonkAndEveryCarsPitchFollowsSlowMotion()
    {
        Scene scene = Launch.Running();
        GameManager gm = scene.gm;
        bool honked = false;
        for (int i = 0; i < 30; i++)
        {
            Engine.Step(1);
            honked |= Source(gm, "horn 1").isPlaying;
        }
        Assert.True(honked);
        // Collects the AudioSource of every car item in the current lanes.
        List<AudioSource> cars = gm.lanes.SelectMany(lane => lane.GetComponent<ItemManager>().items).Where(item => item.GetComponent<Car>() != null).Select(car => car.GetComponent<AudioSource>()).ToList();
        Assert.True(cars.Count > 3);
        // Pressing slows time, and every car's pitch follows: 0.07 while held, back to 1 after
        // release.
        Input.Press(540, 1300);
        Engine.Step(2);
        Assert.All(cars, car => Assert.Equal(0.07f, car.pitch));
        Input.Release();
        Engine.Step(2);
        Assert.All(cars, car => Assert.Equal(1, car.pitch));
    }
}
