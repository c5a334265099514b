/*
 * Plays the game through the same frame loop and input that the host uses, checking the menu, the
 * race start, driving, jumps, resets, wall hits, laps and the pause menu. Each test rebuilds a
 * scene with Load, then holds inputs for runs of frames with Run. It reads the results from the
 * scripts' public fields and the HUD labels.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine;
using Xunit;

// The stand-in's time, input and scene are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    static void Load(int scene)
    {
        // Load sets the time scale, the quit flag and the input back to their starting values. The
        // frame after LoadScene builds the scene, and its behaviours start on the next frame,
        // inside Run.
        Scenes.Register();
        Time.timeScale = 1f;
        Application.hasQuit = false;
        Program.Hold();
        SceneManager.LoadScene(scene);
        PlayerLoop.Frame();
    }

    static void Run(int frames, params string[] input)
    {
        // Input is replaced, not added to. A button held in one call is released in the first
        // frame of the next call, and that is when GetButtonUp reports it.
        Program.Hold(input);
        for (int i = 0; i < frames; i++) PlayerLoop.Frame();
    }

    // Loads the race and runs it to GO!.
    static CarController Race()
    {
        Load(1);
        Run(130);
        return Program.Find<CarController>();
    }

    static bool Lit(string title)
    {
        // Single throws unless exactly one active item has the title, so an item on a hidden panel
        // fails the lookup.
        menu_item item = Object.FindObjectsOfType<menu_item>().Single(i => i.title == title);
        return item.img.color.Equals(item.colorHover);
    }

    [Fact]
    public void MenuCursorLightsItemsNavigatesExitsAndStartsTheRace()
    {
        Load(0);
        // Holding MY at -1 moves the cursor down the items: 2 frames light RACE, and 4 more light
        // OPTIONS.
        Run(2, "MY=-1");
        Assert.True(Lit("RACE"));
        Run(4, "MY=-1");
        Assert.True(Lit("OPTIONS"));
        Assert.False(Lit("RACE"));
        // Thrust also confirms menu choices; the test waits 50 frames before checking the result.
        Run(1, "Thrust=1");
        Run(50);
        // Only BACK is found because the main panel is now inactive and the options panel active.
        Assert.Equal(new[] { "BACK" }, Object.FindObjectsOfType<menu_item>().Select(i => i.title));
        Run(4, "MY=1");
        Run(1, "Thrust=1");
        Run(50);
        Run(7, "MY=-1");
        Run(1, "Thrust=1");
        // hasQuit is only read by the host's loop, so the test can run frames after EXIT and still
        // start the race.
        Assert.True(Application.hasQuit);
        Run(50);
        Run(7, "MY=1");
        Run(1, "Thrust=1");
        Assert.Equal(1, SceneManager.loadedScene);
    }

    [Fact]
    public void RaceStartRunsIntroAndLineupAndHoldsTheBoatUntilGo()
    {
        Load(1);
        manager_menu menu = Program.Find<manager_menu>();
        manager_game game = Program.Find<manager_game>();
        var messages = new List<string>();
        for (int i = 0; i < 130; i++)
        {
            Run(1, "Thrust=1");
            string shown = menu.hudMsg[0].text;
            if (shown != "" && messages.LastOrDefault() != shown) messages.Add(shown);
            // At frame 20 the fader is fully opaque, and the boat is held at z 0 in every frame
            // before GO!, although Thrust is held throughout.
            if (i == 20) Assert.Equal(1f, menu.fader.color.a);
            if (shown != "GO!") Assert.Equal(0f, Program.Find<CarController>().transform.position.z);
        }
        Assert.Equal(new[] { "OFFSHORE", "READY", "GO!" }, messages);
        Assert.True(menu.fader.color.a <= 0f);
        Assert.Equal(new[] { false, false, true }, game.cams.Select(c => c.activeSelf));
        Run(10, "Thrust=1");
        Assert.True(Program.Find<CarController>().transform.position.z > 0f);
    }

    [Fact]
    public void ThrustDrivesAndTurnSteersWithSpeedAndTimersOnTheHud()
    {
        CarController car = Race();
        manager_menu menu = Program.Find<manager_menu>();
        Run(50, "Thrust=1");
        Assert.True(car.transform.position.z > 1f);
        // With no Turn held, the heading stays exactly 0.
        Assert.Equal(0f, car.transform.eulerAngles.y);
        // The speed label is the velocity's magnitude times 2.6, rounded: 10 units per second
        // shows "26 MPH".
        Assert.Equal(Mathf.Round(car.rigidBody.velocity.magnitude * 2.6f) + " MPH", menu.hudSpeed[0].text);
        Assert.NotEqual("0 MPH", menu.hudSpeed[0].text);
        Assert.Equal("TIME: " + menu.ConvertTime(Program.Find<manager_game>().statTimeRace), menu.hudTimer[0].text);
        // 75.456 seconds gives minutes, seconds and hundredths: 01, 15 and 45.
        Assert.Equal("01:15:45", menu.ConvertTime(75.456f));
        Run(25, "Thrust=1", "Turn=1");
        Assert.True(car.transform.eulerAngles.y > 10f);
    }

    [Fact]
    public void RampAtSpeedLiftsTheBoatAndLandsItAtTakeoffHeight()
    {
        CarController car = Race();
        float top = 0f;
        bool jumped = false;
        // The loop stops on the first frame after a jump has ended, or after 300 frames.
        for (int i = 0; i < 300 && !(jumped && !car.isJump); i++)
        {
            Run(1, "Thrust=1");
            jumped |= car.isJump;
            top = System.Math.Max(top, car.transform.position.y);
        }
        Assert.True(jumped);
        Assert.True(top > 4f);
        // Landing puts the boat back at exactly y 0.5, not merely close to it.
        Assert.Equal(0.5f, car.transform.position.y);

        // R in the air ends the jump: solid again and the camera back in place.
        Run(1, "R");
        // Drive on until a later jump's jumpTime passes 0.6, so that R is pressed in mid-air.
        for (int i = 0; i < 400 && !(car.isJump && car.jumpTime > 0.6f); i++) Run(1, "Thrust=1");
        Run(1, "R");
        Run(1);
        Assert.False(car.GetComponent<Collider>().isTrigger);
        Assert.Equal(0f, car.followCamera.transform.localPosition.y);
    }

    [Fact]
    public void SlowCrossingLeavesTheRampFlatAndTheKillBoxSendsTheBoatToTheSafeSpot()
    {
        CarController car = Race();
        float top = 0f, farthest = 0f;
        // The loop ends when z falls, which happens when the kill box sends the boat back, or
        // after 900 frames; farthest then holds the last z before the drop.
        for (int i = 0; i < 900 && car.transform.position.z >= farthest; i++)
        {
            farthest = car.transform.position.z;
            Run(1, "Thrust=0.15");
            top = System.Math.Max(top, car.transform.position.y);
        }
        // At this thrust the ramp gives no lift, so the highest point stays 0.5.
        Assert.Equal(0.5f, top);
        Assert.True(farthest > 50f);
        // Only x and z of jumpSafePos are compared, with y fixed at the boat's resting height of
        // 0.5.
        Assert.True((new Vector3(car.jumpSafePos.x, 0.5f, car.jumpSafePos.z) - car.transform.position).magnitude < 0.05f);
        Assert.True(car.rigidBody.velocity.magnitude < 0.5f);
    }

    [Fact]
    public void KeyRPutsTheBoatBackAtTheOrigin()
    {
        CarController car = Race();
        Run(60, "Thrust=1", "Turn=1");
        Run(1, "R");
        Assert.Equal(new Vector3(0f, 0.5f, 0f), car.transform.position);
        Assert.Equal(Vector3.zero, car.transform.eulerAngles);
        Assert.Equal(Vector3.zero, car.rigidBody.velocity);
    }

    [Fact]
    public void HeadOnHitOnTheWallCutsTheThrust()
    {
        CarController car = Race();
        float before = 0f;
        Run(5, "Thrust=1");
        // A head-on stop sets velocity.z to exactly 0, because the push-back removes the whole
        // velocity component along the wall's normal; the 200 limit ends the loop if the wall is
        // missed.
        while (car.rigidBody.velocity.z != 0f && car.transform.position.z < 200f)
        {
            before = car.smoothInput.z;
            Run(1, "Thrust=1");
        }
        Assert.InRange(car.transform.position.z, 140f, 149f);
        Assert.True(car.smoothInput.z < before * 0.75f);
    }

    [Fact]
    public void CheckpointsInOrderCountLapsAndFinishTheRace()
    {
        CarController car = Race();
        manager_game game = Program.Find<manager_game>();
        manager_menu menu = Program.Find<manager_menu>();
        CheckpointTrigger[] checkpoints = Object.FindObjectsOfType<CheckpointTrigger>();
        void Cross(params int[] vals)
        {
            foreach (int val in vals)
            {
                // Moving onto a gate's centre and running one frame starts an overlap, which sends
                // OnTriggerEnter; moving straight to another gate ends the old overlap, so the
                // gate can fire again later.
                car.transform.position = checkpoints.Single(c => c.val == val).transform.position;
                Run(1);
            }
        }

        // Gate 2 out of order is not counted. After gate 1 the count is 1, and gate 0 here does
        // not add to it.
        Cross(2);
        Assert.Equal(0, game.statCheckpoint);
        Cross(1, 0);
        Assert.Equal(1, game.statCheckpoint);
        // With isRace off, a full lap shows "LAP" and its time and leaves statLap at 1.
        game.isRace = false;
        Cross(2, 3);
        // statTimeLap is read just before gate 0 closes the lap, so it matches the time shown
        // then.
        string lapTime = "LAP " + menu.ConvertTime(game.statTimeLap);
        Cross(0);
        Assert.Equal(lapTime, menu.hudMsg[0].text);
        Assert.Equal(1, game.statLap);
        game.isRace = true;
        // The next three laps show "LAP 2", then "FINAL LAP" for the last of 3, then "FINISHED!"
        // one frame after the last gate.
        Cross(1, 2, 3, 0);
        Assert.Equal("LAP 2", menu.hudMsg[0].text);
        Cross(1, 2, 3, 0);
        Assert.Equal("FINAL LAP", menu.hudMsg[0].text);
        Cross(1, 2, 3, 0);
        Run(1);
        Assert.Equal("FINISHED!", menu.hudMsg[0].text);
        Assert.Equal("finished", game.gameState);
    }

    [Fact]
    public void PauseAfterGoFreezesTheRaceAndItsMenuResumesOrQuits()
    {
        Load(1);
        Run(60);
        // This frame only presses Pause; GetButtonUp reports it when it is let go in the next
        // frame, and the time scale is checked before that.
        Run(1, "Pause");
        Assert.Equal(1f, Time.timeScale);

        // The older HudController pauses in any state; resuming doesn't set the state up again.
        manager_game game = Program.Find<manager_game>();
        game.PauseGame(true);
        Run(20);
        Assert.Equal("paused", game.gameState);
        game.PauseGame(false);
        Run(70);
        Assert.Equal(new[] { false, false, true }, game.cams.Select(c => c.activeSelf));
        CarController car = Program.Find<CarController>();
        manager_menu menu = Program.Find<manager_menu>();
        Run(60, "Thrust=1");
        Run(1, "Pause");
        // This empty frame releases Pause, which is when GetButtonUp reports it.
        Run(1);
        Vector3 at = car.transform.position;
        Run(20, "Thrust=1");
        // With timeScale 0 the frame loop runs no fixed steps and no physics, so the boat stays
        // exactly where it was although Thrust is held.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(menu.menuPause.activeSelf);
        Assert.Equal(at, car.transform.position);
        // Three frames down and two of Thrust close the pause menu, clear the message and let the
        // boat move on.
        Run(3, "MY=-1");
        Run(1, "Thrust=1");
        Run(1, "Thrust=1");
        Assert.False(menu.menuPause.activeSelf);
        Assert.Equal("", menu.hudMsg[0].text);
        Assert.True(car.transform.position.z > at.z);
        Run(50);
        Run(1, "Pause");
        Run(1);
        // From the reopened pause menu, nine frames down and a confirm reach QUIT, which loads the
        // main menu and sets the time scale back to 1.
        Run(9, "MY=-1");
        Run(5);
        Run(1, "Thrust=1");
        Assert.Equal(0, SceneManager.loadedScene);
        Assert.Equal(1f, Time.timeScale);
    }
}
