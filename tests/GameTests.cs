/*
 * Drives the game end to end through Example.Start and Example.Run, then checks level state, which
 * objects are active, and the sound lines written to the console. Play points the console at a
 * shared StringWriter, resets the play time and the back flag, starts the game and runs 0.2
 * seconds so the level exists. Sounds then reads and clears that writer, so each call sees only
 * the sounds since the previous call. Static values such as LevelController.currentPlayTime,
 * GameStatus.fromBack and the Updater events outlive a single test, so parallel runs are disabled
 * below.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test runs the game from scene 0, on the example's scenes and the engine stand-in's frames.
public class GameTests
{
    /// <summary>
    /// xUnit builds a new GameTests for each test, so this writer starts empty each time;
    /// Console.SetOut in Play makes it the process-wide console.
    /// </summary>
    private readonly StringWriter output = new StringWriter();

    /// <summary>
    /// By default this starts the dino with a non-empty ad unit id.
    /// AFailedAdLoadIsLoggedAndShowsNoVideo passes an empty id to get the load failure instead.
    /// </summary>
    private LevelController Play(bool car = false, string adUnitId = "rewarded-video")
    {
        // This comes before Example.Start so that sound lines logged during startup are captured
        // too.
        Console.SetOut(output);
        // These statics carry over from earlier tests, so each start resets them to a full 100
        // seconds and no back flag.
        LevelController.currentPlayTime = 100;
        GameStatus.fromBack = false;
        Example.Start(car, adUnitId);
        // LevelController.Instance is read only after this wait, once the level scene has loaded.
        Run("wait 0.2");
        return LevelController.Instance;
    }

    /// <summary>
    /// Lines such as "down W", "click Throttle true" or "wait 1" run in order. A wait of 0.04 is
    /// two frames, as UpdaterCallsItsEventsEachFrame shows.
    /// </summary>
    private static void Run(params string[] lines)
    {
        foreach (var line in lines)
            Example.Run(line);
    }

    // The sounds played since the last call
    private string Sounds()
    {
        // Only lines starting with "sound:" are kept, in the order they were played, so other text
        // such as the ad failure log is dropped.
        var sounds = output.ToString().Split('\n').Where(line => line.StartsWith("sound:"));
        // Clearing here means the next call returns only newer sounds. Tests call Sounds() once on
        // its own just to discard earlier ones.
        output.GetStringBuilder().Clear();
        return string.Join("\n", sounds);
    }

    [Fact]
    public void PreloadStartsTheUpdaterAndLoadsTheLevel()
    {
        // Counts onUpdate calls over two manual frames without calling Play, so no waits add extra
        // frames.
        var updates = 0;
        Updater.OnUpdate count = () => updates++;
        Updater.onUpdate += count;
        Example.Start(false, "rewarded-video");
        Engine.Frame();
        Engine.Frame();
        // The event is static, so the handler is removed to keep it from counting in later tests.
        Updater.onUpdate -= count;
        Assert.Equal(2, updates);
        Assert.Equal("Level0", Engine.scene);
    }

    [Fact]
    public void UpdaterCallsItsEventsEachFrame()
    {
        Play();
        var calls = "";
        Updater.onFixedUpdate += () => calls += "F";
        Updater.onUpdate += () => calls += "U";
        Updater.onLateUpdate += () => calls += "L";
        Assert.NotNull(Updater.Instance);
        Run("wait 0.04");
        // Two frames each fire fixed, normal and then late update, in that order.
        Assert.Equal("FULFUL", calls);
    }

    [Fact]
    public void LevelPoolsAWreckForEachItemTypeAndFadesIn()
    {
        var level = Play();
        Assert.Equal("0/5", level.counterText.text);
        foreach (LevelController.items item in Enum.GetValues(typeof(LevelController.items)))
            Assert.False(level.GetItem(item).activeSelf);
        // After one second the fade is fully clear while destroyImg is still partly visible; by
        // three seconds it is gone too.
        Run("wait 1");
        Assert.Equal(0, level.FadeImage.color.a);
        Assert.InRange(level.destroyImg.color.a, 0.5f, 0.8f);
        Run("wait 2");
        Assert.Equal(0, level.destroyImg.color.a);
    }

    [Fact]
    public void LevelZeroCountsAtMostFiftyObstacles()
    {
        // Fifty-five DestructibleObjects are added after the first frame and before the level is
        // set up, yet the counter shows at most 50.
        Example.Start(false, "rewarded-video");
        Engine.Frame();
        for (var i = 0; i < 55; i++)
            new GameObject("Parked").AddComponent<DestructibleObject>();
        Run("wait 0.2");
        var level = LevelController.Instance;
        Assert.Equal("0/50", level.counterText.text);
        // Forty-nine removals leave one obstacle, so completeImg appears only on the fiftieth.
        for (var i = 0; i < 49; i++)
            level.AddObstacles(-1);
        Assert.False(level.completeImg.gameObject.activeSelf);
        level.AddObstacles(-1);
        Assert.True(level.completeImg.gameObject.activeSelf);
    }

    [Fact]
    public void DinoRoarsMovesTurnsAttacksAndSwitchesCameras()
    {
        var level = Play();
        var dino = level.Dino.GetComponent<DinoMovement>();
        var animator = level.Dino.GetComponent<Animator>();
        // Holding W for a second and then D for 0.3 seconds turns the heading to between 30 and 90
        // degrees and moves the dino forward along z.
        Run("down W", "wait 1", "down D", "wait 0.3", "up D", "wait 0.1");
        var heading = level.Dino.transform.eulerAngles.y;
        Assert.InRange(heading, 30, 90);
        Assert.True(level.Dino.transform.position.z > 1 && (float) animator.parameters["Speed"] > 3);
        // A short press of A turns it back, and holding S for 3 seconds drives backwards, so
        // MovSpeed becomes negative.
        Run("down A", "wait 0.1", "up A", "up W", "down S", "wait 3");
        Assert.InRange(level.Dino.transform.eulerAngles.y, 0, heading - 10);
        Assert.True(dino.MovSpeed < 0);
        Sounds();
        Run("click Bocina", "click Ataque", "click Step", "click SwitchCamera");
        Assert.True((bool) animator.parameters["Rugido"] && (bool) animator.parameters["Ataque"]);
        // Bocina, Ataque and Step each log one sound, in click order; SwitchCamera logs none.
        Assert.Equal("sound: bocina 1\nsound: boost 1\nsound: pisadas 0.7", Sounds());
        Assert.True(dino.Cameras[1].activeSelf && !dino.Cameras[0].activeSelf);
    }

    [Fact]
    public void CarDrivesSteersItsWheelsBeepsWhileTurningAndReversesOnSwitchBrake()
    {
        var level = Play(true);
        var car = level.Dino.GetComponent<CarMovement>();
        Run("click Throttle true", "wait 1", "click Rotate true", "wait 0.2");
        Assert.InRange(level.Dino.transform.eulerAngles.y, 10, 90);
        Run("wait 0.8");
        // A wheel turned 35 degrees about y has a local right axis with z = -sin 35°, about
        // -0.574, checked to 3 places.
        Assert.Equal(-MathF.Sin(35 * MathF.PI / 180), (car.Wheels[0].transform.localRotation * Vector3.right).z, 3);
        Assert.NotEqual(Quaternion.identity, car.AllWheels[3].transform.localRotation);
        // Releasing the throttle, pressing SwitchBrake and throttling again puts the car in
        // reverse, which shows brakeSprite.
        Run("click StopRotate", "click Bocina", "click SwitchCamera", "click Throttle false", "click SwitchBrake", "click Throttle true", "wait 3");
        Assert.True(car.Cameras[1].activeSelf && car.switcher.sprite == car.brakeSprite && car.MovSpeed < 0);
        // Turning loops marchatras and StopRotate stops it; the reverse adds no sound line.
        Assert.Equal("sound: arranque 0.75\nsound: marchatras 1 loop\nsound: motor 1 loop\nsound: marchatras 1 stop\nsound: bocina 1", Sounds());
    }

    [Fact]
    public void CarBoostsForFourSecondsThenWaitsTwelve()
    {
        var level = Play(true);
        var car = level.Dino.GetComponent<CarMovement>();
        var camera = car.Cameras[0].transform;
        level.Dino.transform.position = new Vector3(20, 0, 0);
        Run("click Throttle true", "wait 1", "click Boost", "click SwitchCamera", "wait 2");
        // During the boost MovSpeed is near 32 and the first camera pulls back to z -10.5.
        // SwitchCamera while boosting leaves Cameras[0] active.
        Assert.InRange(car.MovSpeed, 31.5f, 32.5f);
        Assert.Equal(-10.5f, camera.localPosition.z, 2);
        Assert.True(car.Cameras[0].activeSelf && car.boostParticle.activeSelf);
        Run("wait 2.1");
        // At 4.1 seconds the boost has ended: speed is near 20, the camera is back at -8, and both
        // the particle and the button are off.
        Assert.InRange(car.MovSpeed, 20, 20.5f);
        Assert.Equal(-8, camera.localPosition.z, 2);
        Assert.False(car.boostParticle.activeSelf || car.boostButton.interactable);
        // The button is usable again 12.1 seconds after the Boost click.
        Run("wait 8");
        Assert.True(car.boostButton.interactable);
        Assert.Contains("sound: boost 1", Sounds());
    }

    [Fact]
    public void CarStopsOnAHitUnlessTheOtherIsFloorOrTrozoOrItBoosts()
    {
        var car = Play(true).Dino.GetComponent<CarMovement>();
        // Only an Untagged hit while not boosting sets MovSpeed to 0; Floor, Trozo and boosting
        // keep the speed at 5.
        foreach (var (tag, boosting) in new[] { ("Untagged", false), ("Floor", false), ("Trozo", false), ("Untagged", true) })
        {
            car.MovSpeed = 5;
            car.boosting = boosting;
            new GameObject("Other") { tag = tag }.AddComponent<BoxCollider>();
            // A single frame is enough for the new collider's hit to be handled.
            Engine.Frame();
            Assert.Equal(tag == "Untagged" && !boosting, car.MovSpeed == 0);
        }
    }

    [Fact]
    public void OnlyTheDinoSmashesAParkedCarAndKeyOCompletesTheLevel()
    {
        // The fixed seed makes the wreck and the score repeat on every run.
        Random.InitState(1);
        var level = Play(true);
        var parked = Object.FindObjectsOfType<DestructibleObject>()[0];
        // A plain Rigidbody placed on the parked car leaves it standing; only driving into it
        // smashes it.
        var ball = new GameObject("Ball");
        ball.AddComponent<Rigidbody>();
        ball.transform.position = parked.transform.position;
        Run("wait 0.1");
        Assert.True(parked.gameObject.activeSelf);
        Run("click Throttle true", "wait 3");
        Assert.False(parked.gameObject.activeSelf);
        Assert.Equal(parked.transform.position.z, Object.FindObjectsOfType<Trozo>().Single().transform.position.z, 3);
        // One smash scores between 10 and 29 and moves the counter to 1/5.
        Assert.InRange(float.Parse(level.scoreText.text), 10, 29);
        Assert.Equal("1/5", level.counterText.text);
        // Pressing O completes the level: it sets fromBack, stops play and fades fully to black
        // within a second.
        Run("down O", "wait 1");
        Assert.True(level.completeImg.gameObject.activeSelf && GameStatus.fromBack && !level.playing);
        Assert.Equal(1, level.FadeImage.color.a, 3);
        Assert.EndsWith("sound: boost 0.35\nsound: alarma 1\nsound: motor 1 stop", Sounds());
    }

    [Fact]
    public void TimeRunsOutStopsPlayAndThenInputDoesNothing()
    {
        var level = Play(true);
        var car = level.Dino.GetComponent<CarMovement>();
        Run("wait 50");
        // The bar width is 465 times the remaining fraction of play time, so it is 465 at 100
        // seconds left.
        Assert.Equal(465 * LevelController.currentPlayTime / 100, level.playTimeBar.rectTransform.sizeDelta.x, 3);
        // After 100 seconds in total, play is still running; the next 0.1 seconds ends it.
        Run("wait 49.8");
        Assert.True(level.playing);
        Sounds();
        // Input after time runs out does nothing: no boost, no speed, and the only sound is the
        // motor stopping.
        Run("wait 0.1", "down W", "click Throttle true", "click Boost", "wait 1");
        Assert.False(level.playing || car.boosting);
        Assert.True(level.continuePanel.activeSelf);
        Assert.Equal(0, car.MovSpeed);
        Assert.Equal("sound: motor 1 stop", Sounds());
    }

    [Fact]
    public void VideoRewardContinuesTheLevelEachTime()
    {
        var level = Play();
        // A second round checks that a video can be shown again after a reward.
        for (var i = 0; i < 2; i++)
        {
            // With 0.1 seconds left, time runs out during the 0.2-second wait and the continue
            // panel opens.
            LevelController.currentPlayTime = 0.1f;
            Run("wait 0.2");
            Sounds();
            // Show fires OnAdRewarded before OnAdClosed. The reward restores 100 seconds and
            // resumes play.
            Run("click ShowVideo");
            Assert.True(level.playing && !level.continuePanel.activeSelf);
            Assert.Equal(100, LevelController.currentPlayTime);
            Run("wait 2.2");
            Assert.Equal("sound: arranque 0.75\nsound: motor 1 loop", Sounds());
        }
    }

    [Fact]
    public void AFailedAdLoadIsLoggedAndShowsNoVideo()
    {
        var level = Play(false, "");
        // With an empty ad unit id, LoadAd raises OnAdFailedToLoad, and its message reaches the
        // console.
        Assert.Contains("Rewarded video failed to load: Invalid request", output.ToString());
        // With no video loaded, ShowVideo after time runs out leaves the panel open and play
        // stopped.
        Run("wait 100", "click ShowVideo", "wait 0.1");
        Assert.True(level.continuePanel.activeSelf && !level.playing);
    }

    [Fact]
    public void EscapeAndFinishLeaveTheLevelAsNextLevelAndReturnDo()
    {
        foreach (var leave in new[] { "down Escape", "click Finish", "click NextLevel", "click Return" })
        {
            Play(true);
            // Play time is lowered to 50 so that the restore to over 99 on leaving can be seen.
            LevelController.currentPlayTime = 50;
            Sounds();
            Run("wait 2.2", leave, "wait 0.1");
            // Escape and Finish set fromBack and stop the motor; NextLevel and Return do neither.
            // All four load SplashScene.
            var finish = leave.Contains("Escape") || leave.Contains("Finish");
            Assert.Equal("SplashScene", Engine.scene);
            Assert.Equal(finish, GameStatus.fromBack);
            Assert.True(LevelController.currentPlayTime > 99);
            Assert.Equal(finish, Sounds().Contains("sound: motor 1 stop"));
        }
    }

    [Fact]
    public void PeopleWalkTheirWaypointsAndFleeTheDino()
    {
        Play();
        var walker = Object.FindObjectsOfType<Character>().Single(c => !c.isPerson);
        var person = Object.FindObjectsOfType<Character>().Single(c => c.isPerson).transform;
        // Steps frames until done returns true, and fails the test after 300 frames.
        void Until(Func<bool> done)
        {
            for (var f = 0; !done(); f++)
            {
                Assert.True(f < 300);
                Engine.Frame();
            }
        }

        Until(() => Vector3.Distance(walker.transform.position, walker.waypoints[1].position) <= 1);
        Until(() => Vector3.Distance(walker.transform.position, walker.waypoints[0].position) <= 1);
        Run("down W");
        // Driving forward brings the people to scream, logged as gritos at 0.2.
        Until(() => output.ToString().Contains("sound: gritos 0.2"));
        Run("up W", "wait 1");
        // The person flees to more than 25 units from the dino, then stands still 3.1 seconds
        // later.
        Assert.True(Vector3.Distance(person.position, LevelController.Instance.Dino.transform.position) > 25);
        Run("wait 2.1");
        var at = person.position;
        Run("wait 1");
        Assert.Equal(at, person.position);
    }

    [Fact]
    public void WrecksShowParticlesHalfTheTimeAndGoAfterFiveSeconds()
    {
        Random.InitState(3);
        Play();
        // Six seconds of driving wrecks all five items. Each wreck's particle is its child, and
        // with seed 3 between one and four are active.
        Run("down W", "wait 6");
        var wrecks = Object.FindObjectsOfType<Trozo>();
        Assert.Equal(5, wrecks.Length);
        Assert.All(wrecks, w => Assert.Equal(w.transform, w.particles[0].transform.parent));
        Assert.InRange(wrecks.Count(w => w.particles[0].activeSelf), 1, 4);
        // Five more seconds remove every wreck.
        Run("wait 5");
        Assert.Empty(Object.FindObjectsOfType<Trozo>());
    }

    [Fact]
    public void GalleryTurnsOneDegreeAFrame()
    {
        Play();
        // Return loads SplashScene, which holds the single RotateGallery.
        Run("click Return", "wait 0.1");
        var gallery = Object.FindObjectsOfType<RotateGallery>().Single().transform;
        var heading = gallery.eulerAngles.y;
        // Two frames add 2 degrees.
        Run("wait 0.04");
        Assert.Equal(heading + 2, gallery.eulerAngles.y, 3);
    }

    [Fact]
    public void SoundsPlayOnceOrLoopUntilStopped()
    {
        Play();
        var sounds = SoundsManager.Instance;
        Sounds();
        // Volume defaults to 1. Motor and marchatras loop, and stopping them logs "stop" with the
        // volume they started at.
        sounds.PlaySound(SoundsManager.sounds.gritos, 0.2f);
        sounds.PlayAlarm();
        sounds.PlaySound(SoundsManager.sounds.motor);
        sounds.PlaySound(SoundsManager.sounds.marchatras, 0.5f);
        sounds.StopMotor();
        sounds.StopMarcha();
        Assert.Equal("sound: gritos 0.2\nsound: alarma 1\nsound: motor 1 loop\nsound: marchatras 0.5 loop\nsound: motor 1 stop\nsound: marchatras 0.5 stop", Sounds());
    }
}
