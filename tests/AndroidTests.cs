using UnityEngine;
using Xunit;

// Job 18: the host started as Android. The screen is halved to 540 x 960, so pointer positions are
// in those pixels. The buy button on locked skins is tested with the store in BetweenRoundsTests.
public class AndroidTests
{
    [Fact]
    public void AndroidHalvesTheScreenShowsTheJoystickAndSteersFromTheDragPastADeadZone()
    {
        Scene scene = Launch.ToHomeScreen(RuntimePlatform.Android);
        PlayerController player = scene.gm.player;
        Assert.Equal(540, Screen.width);
        Assert.Equal(960, Screen.height);
        Assert.True(scene.gm.joystick.activeSelf);

        Input.Press(270, 480);
        Engine.Step(1);
        Assert.Equal(PlayerController.PlayerMode.DRIFTING, player.mode);
        // A drag of 0.01 of the screen is inside the 0.025 dead zone: the heading stays at 0.
        Input.Press(275, 485);
        Engine.Step(100);
        Assert.Equal(0, Mathf.DeltaAngle(0, player.transform.rotation.eulerAngles.y), 1);

        // A tenth of the screen upward tilts the stick 6 degrees and turns the car to the
        // camera's heading, away from the viewer.
        Input.Press(270, 576);
        Engine.Step(100);
        float cameraYaw = Camera.main.transform.rotation.eulerAngles.y;
        Assert.Equal(6, player.joystickStick.transform.rotation.eulerAngles.x, 1);
        Assert.Equal(3 * 0.02f, player.joystickBoxes.transform.GetChild(3).localPosition.z, 3);
        Assert.Equal(0, Mathf.DeltaAngle(cameraYaw, player.transform.rotation.eulerAngles.y), 0);

        Input.Release();
        Engine.Step(5);
        Assert.Equal(PlayerController.PlayerMode.RUNNING, player.mode);
        Assert.Equal(Quaternion.identity, player.joystickStick.transform.rotation);
        Assert.Equal(0, player.joystickBoxes.transform.GetChild(3).localPosition.z);
        Vector3 velocity = player.GetComponent<Rigidbody>().velocity;
        Assert.Equal(0, Mathf.DeltaAngle(cameraYaw, Mathf.Atan2(velocity.x, velocity.z) * Mathf.Rad2Deg), 0);
    }

    [Fact]
    public void AndroidGiftWaitsAreOneMinuteFourTimesThenTenThenSixty()
    {
        Scene scene = BetweenRoundsTests.Dead(null, RuntimePlatform.Android);
        int[] waits = new int[6];
        for (int i = 0; i < 6; i++)
        {
            BetweenRoundsTests.OpenGift(scene);
            waits[i] = BetweenRoundsTests.MinutesLeft("next gift time");
        }
        Assert.Equal(new[] { 1, 1, 1, 1, 10, 60 }, waits);
        Assert.Equal(6, PlayerPrefs.GetInt("gift count"));
    }
}
