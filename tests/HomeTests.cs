/*
 * Covers the home screen: the sound level button, the river's ambient fade, the phone ad panel,
 * and buttons that must not start a run. It also checks the skin saved across launches, the
 * tutorial finger, and the looping background. Most tests start from Launch.ToHomeScreen; the skin
 * and background tests call Launch.Start directly.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class HomeTests
{
    [Fact]
    public void TheSoundButtonCyclesLevelsThatSetSpriteVolumesAndPlayedSounds()
    {
        Scene scene = Launch.ToHomeScreen();
        GameManager gm = scene.gm;
        // A fresh launch starts at sound level 2, with music at 0.33.
        Assert.Same(gm.sound2, gm.imgSound.sprite);
        Assert.Equal(0.33f, gm.music.volume, 3);
        // From level 2, presses give 1, 0, 3, 2, wrapping around. Sfx volume rises by 0.33 per
        // level, and music is half of it; for example, level 3 gives sfx 1 and music 0.5.
        int[] levels = { 1, 0, 3, 2 };
        float[] volumes = { 0.33f, 0, 1, 0.66f };
        Sprite[] sprites = { gm.sound1, gm.soundOff, gm.sound3, gm.sound2 };
        for (int i = 0; i < 4; i++)
        {
            gm.BtnSoundClick();
            Assert.Equal(levels[i], PlayerPrefs.GetInt("sound level"));
            Assert.Equal(volumes[i], PlayerPrefs.GetFloat("sfx volume"), 3);
            Assert.Equal(volumes[i] / 2, gm.music.volume, 3);
            Assert.Same(sprites[i], gm.imgSound.sprite);
        }
        // Back at level 2 the sfx volume is 0.66, and the thump asserted at 0.33 matches 0.66
        // times the 0.5 passed.
        gm.PlaySound("thump", 0, 0.5f);
        AudioSource thump = gm.GetComponents<AudioSource>().First(source => source.clip.name == "thump");
        Assert.True(thump.isPlaying);
        Assert.Equal(0.33f, thump.volume, 3);
    }

    [Fact]
    public void TheRiverSoundFadesInNearARiverAndOutAwayFromIt()
    {
        Scene scene = Launch.ToHomeScreen();
        GameManager gm = scene.gm;
        GameObject river = gm.om.GetObjectByTag("river");
        river.transform.position = gm.player.transform.position + new Vector3(0, 0, 5);
        river.SetActive(true);
        // The river is added to lanes because the ambient sound is driven by the lanes list, not
        // just active objects.
        gm.lanes.Add(river);
        Engine.Step(100);
        // After 100 steps the river volume has settled at 0.1 times the 0.66 sfx volume, i.e.
        // 0.066.
        Assert.Equal(0.1f * 0.66f, gm.riverSound.volume, 2);
        gm.lanes.Remove(river);
        Engine.Step(30);
        // 30 steps after removal it has dropped by 0.6 × 0.1 / 3 = 0.02, to 0.046.
        Assert.Equal(0.066f - 0.6f * 0.1f / 3, gm.riverSound.volume, 2);
    }

    [Fact]
    public void ThePhoneAdPanelOpensTiltsWithThePointerAndClosesAndTheStoreLinkOpens()
    {
        Scene scene = Launch.ToHomeScreen();
        GameManager gm = scene.gm;
        gm.BtnPhoneClick();
        // The pointer sits at the horizontal centre, 100 pixels up; the panel tilts to 2 degrees
        // about y.
        Input.mousePosition = new Vector3(Screen.width / 2f, 100, 0);
        Engine.Step(1);
        Assert.True(gm.panelMobileAd.activeSelf);
        Assert.Equal(2, gm.panelMobileAd.transform.localRotation.eulerAngles.y, 2);
        // A press while the panel is open does not start a run.
        Input.Press(540, 1300);
        Engine.Step(3);
        Assert.Equal(PlayerController.PlayerMode.WAITING, gm.player.mode);
        Input.Release();
        gm.BtnPhoneCloseClick();
        Assert.False(gm.panelMobileAd.activeSelf);
        gm.BtnGoogleClick();
        Assert.True(Launch.Logged("OpenURL: https://play.google.com/store/apps/details?id="));
    }

    [Fact]
    public void PressingTheCarsSoundOrPhoneButtonDoesNotDrive()
    {
        Scene scene = Launch.ToHomeScreen();
        GameManager gm = scene.gm;
        foreach (GameObject button in new[] { gm.player.imgCars.gameObject, gm.imgSound.gameObject, gm.imgPhone.gameObject })
        {
            // Adds half the screen size to turn the button's anchored position into screen
            // coordinates for the press.
            Vector2 at = ((RectTransform)button.transform).anchoredPosition + new Vector2(Screen.width / 2f, Screen.height / 2f);
            Input.Press(at.x, at.y);
            Engine.Step(3);
            Input.Release();
            Engine.Step(1);
            Assert.Equal(PlayerController.PlayerMode.WAITING, gm.player.mode);
            Assert.Equal(GameManager.GAME_MODE.HOME_SCREEN, gm.mode);
            // A time scale of 1 means the press did not trigger slow motion.
            Assert.Equal(1, Time.timeScale);
        }
    }

    [Fact]
    public void TheSavedSkinIsPutOnTheCarAtTheNextLaunchAndSmartCarOtherwise()
    {
        // A temporary prefs file is shared by all three launches so saved values carry over.
        string prefs = Path.GetTempFileName();
        Scene scene = Launch.Start(prefsFile: prefs);
        Engine.Step(1);
        // With no saved skin the car gets SmartCar, which is marked unlocked.
        Assert.Equal("SmartCar", scene.gm.player.GetSkin().name);
        Assert.Equal(1, PlayerPrefs.GetInt("CAR_SKIN_SmartCar_UNLOCKED"));
        // Cop is unlocked first, then chosen, so the next launch restores it.
        PlayerPrefs.SetInt("CAR_SKIN_Cop_UNLOCKED", 1);
        scene.gm.player.SetSkin("Cop");

        scene = Launch.Start(prefsFile: prefs);
        Engine.Step(1);
        Assert.Equal("Cop", scene.gm.player.GetSkin().name);
        // An unknown saved name falls back to SmartCar.
        PlayerPrefs.SetString("last car skin", "NoSuchCar");

        scene = Launch.Start(prefsFile: prefs);
        Engine.Step(1);
        Assert.Equal("SmartCar", scene.gm.player.GetSkin().name);
        File.Delete(prefs);
    }

    [Fact]
    public void TheTutorialFingerSwipesThreeWaysUntilARunStarts()
    {
        Scene scene = Launch.ToHomeScreen();
        GameManager gm = scene.gm;
        Transform pivot = gm.tut.imgFinger.parent;
        HashSet<double> angles = new HashSet<double>();
        float low = 1, high = -1;
        // Over three 75-step cycles the finger's pivot takes exactly three rounded angles, and its
        // y spans from about -0.24 to 0.66.
        for (int i = 0; i < 3 * 75; i++)
        {
            Engine.Step(1);
            angles.Add(System.Math.Round(pivot.localRotation.eulerAngles.z));
            low = Mathf.Min(low, gm.tut.imgFinger.anchoredPosition.y);
            high = Mathf.Max(high, gm.tut.imgFinger.anchoredPosition.y);
        }
        Assert.Equal(new HashSet<double> { 19, 334, 305 }, angles);
        Assert.Equal(-0.24f, low, 1);
        Assert.Equal(0.66f, high, 2);
        Launch.Drive();
        Assert.False(gm.tut.gameObject.activeSelf);
    }

    [Fact]
    public void TheBackgroundSlidesAndSnapsBackEvery80Steps()
    {
        // Starts with Launch.Start so the step count begins at launch.
        Scene scene = Launch.Start();
        RectTransform background = (RectTransform)scene.gm.movingBackground.transform;
        Engine.Step(79);
        // The background moves 0.5 per step on each axis: 79 steps give (-39.5, 39.5), step 80
        // snaps to zero, and 10 more give (-5, 5).
        Assert.Equal(new Vector2(-39.5f, 39.5f), background.anchoredPosition);
        Engine.Step(1);
        Assert.Equal(Vector2.zero, background.anchoredPosition);
        Engine.Step(10);
        Assert.Equal(new Vector2(-5, 5), background.anchoredPosition);
    }
}
