// One test a job of the jobs list, each through the scene as the example builds it.
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = RobotReaction.RobotState;

/// <summary>
/// Each test begins with Game.Load, which loads the scene, steps two frames and starts a new
/// Output, so the assertions see only what happened since that load.
/// </summary>
public class JobTests
{
    [Fact]
    public void MenuButtonsLoadTheirScenesUnpausedAndQuitEnds()
    {
        // Each button is tried from a fresh StartMenu with time frozen and audio paused, so the
        // checks after the click show that the click's path restores timeScale to 1 and unpauses
        // audio.
        foreach (var (button, scene) in new[] { ("/gameplay", "GamePlay"), ("/credits", "Credits"), ("/comic", "ComicIntro"), ("/start", "StartMenu") })
        {
            Game.Load("StartMenu");
            Time.timeScale = 0f;
            AudioListener.pause = true;
            Game.Click(button);
            Assert.Equal(scene, Game.Scene);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(AudioListener.pause);
        }
        // The loop's last pair clicks "/start", which reloads StartMenu, so the quit button is
        // clicked there.
        Game.Click("/quit");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void EscapeGoesBackToTheMenuOnlyWhereEnabled()
    {
        Game.Load("StartMenu");
        // SceneLoads counts loads, so an unchanged count after Escape shows that StartMenu does
        // not reload itself on that key.
        int loads = Host.SceneLoads;
        Game.Step("", KeyCode.Escape);
        Assert.Equal(loads, Host.SceneLoads);
        Game.Load("Credits");
        Game.Step("", KeyCode.Escape);
        Assert.Equal("StartMenu", Game.Scene);
    }

    [Fact]
    public void ComicShowsOnePageAtATimeAndLoadsGamePlayOnce()
    {
        Game.Load("ComicIntro");
        // Assert.Single requires exactly one Image, so only the current page exists; its name
        // tells which page it is.
        Assert.Equal("Page 1", Assert.Single(Host.FindAll<Image>()).name);
        Game.Click("/next");
        Assert.Equal("Page 2", Assert.Single(Host.FindAll<Image>()).name);
        Game.Click("/next");
        int loads = Host.SceneLoads;
        // After the last page, three clicks land before the frame that performs the load, and
        // SceneLoads must still rise by only one.
        for (int i = 0; i < 3; i++) Game.Find<ClickButton>("/next").onClick.Invoke();
        Game.Step();
        Assert.Equal("GamePlay", Game.Scene);
        Assert.Equal(loads + 1, Host.SceneLoads);
    }

    [Fact]
    public void ProductsSpawnAndRideWithTheBeltUnlessStoppedAndGoPastTheEnd()
    {
        Game.Load("GamePlay");
        Transform first = Game.Find<ProductManager>().transform, belt = Game.Find<FeedMovement>().transform;
        float beltX = belt.position.x;
        // The first product spawns at x = 10; one second is 50 frames of 0.02 s, in which it and
        // the belt each move about 2 units left.
        Assert.Equal(10f, first.position.x, 2);
        Game.Wait(1f);
        Assert.Equal(8f, first.position.x, 1);
        Assert.Equal(beltX - 2f, belt.position.x, 1);
        // After 3 s a second product has spawned.
        Game.Wait(2f);
        Assert.Equal(2, Host.FindAll<ProductManager>().Count());
        // While stopped, nothing spawns and nothing moves: the product stays at 4, which is 8 plus
        // 2 more seconds at 2 units a second.
        FeedManager.Instance.Stop();
        Game.Wait(5f);
        Assert.Equal(2, Host.FindAll<ProductManager>().Count());
        Assert.Equal(4f, first.position.x, 1);
        FeedManager.Instance.Resume();
        // WaitUntil fails after 5000 frames; first compares as null once the product is destroyed
        // past the belt's end.
        Game.WaitUntil(() => first == null);
    }

    [Fact]
    public void FirstProductInTheCheckAreaBecomesTheTarget()
    {
        Game.Load("GamePlay");
        // The word is set before the product reaches the check area, so the target gets one empty
        // box per letter, six for KETTLE.
        ProductManager first = Game.Product("KETTLE");
        Game.WaitUntil(() => Game.Find<ProductWordQueue>().ActiveProduct != null);
        Assert.Same(first, Game.Find<ProductWordQueue>().ActiveProduct);
        Assert.Equal("______", Game.Boxes);
    }

    [Fact]
    public void LettersFillTheBoxesOnlyWhileTheTargetIsInTheSmashZone()
    {
        Game.Load("GamePlay");
        Game.Product("TEDDY");
        Game.WaitUntil(() => Game.Find<ProductWordQueue>().ActiveProduct != null);
        // In the check area but not yet in the smash zone, typing fills nothing and the boxes stay
        // hidden.
        Game.Step("te");
        Assert.False(Game.BoxesShown);
        Assert.Equal("_____", Game.Boxes);
        Game.InZone("TEDDY");
        Assert.True(Game.BoxesShown);
        // "\b" is a backspace, so t, e, backspace, d leaves TD in upper case and three empty
        // boxes.
        Game.Step("te\bd");
        Assert.Equal("TD___", Game.Boxes);
    }

    [Fact]
    public void AProductInTheSmashZoneStopsTheBeltForItsWordsTime()
    {
        Game.Load("GamePlay");
        // StopTime counts the stopped frames times 0.02 s, and the result is compared to one
        // decimal: six letters give about 4 s.
        Assert.Equal(4f, Game.StopTime("KETTLE"), 1);
    }

    [Fact]
    public void EachLetterTapsTheHandAndHitsTheRobot()
    {
        Game.Load("GamePlay");
        Game.InZone("LAMP");
        // One letter hits the robot at once and sends the hand below its rest height of 3.5
        // without starting a smash; half a second later the hand is back at rest.
        Game.Step("l");
        Assert.Equal(State.Hit, Game.Robot);
        Assert.Contains("sound: robot hit", Game.Output.ToString());
        Assert.True(Game.HandY < 3.5f);
        Assert.False(Game.Find<HandManager>().IsSmashing);
        Game.Wait(0.5f);
        Assert.Equal(3.5f, Game.HandY, 3);
        Assert.Contains("sound: tap", Game.Output.ToString());
    }

    [Fact]
    public void TheRightWordSmashesTheProductOnce()
    {
        Game.Load("GamePlay");
        ProductManager product = Game.InZone("TEDDY");
        // The whole word arrives in one frame, scoring 100 and starting a smash; after 0.4 s the
        // hand is down near 1.9 and the product shows the smashed sprite.
        Game.Step("teddy");
        Assert.Equal("100", Game.Text("Score Text"));
        Assert.True(Game.Find<HandManager>().IsSmashing);
        Assert.Equal(State.Hit, Game.Robot);
        Game.Wait(0.4f);
        Assert.Equal(1.9f, Game.HandY, 1);
        Assert.Equal("smashed", product.GetComponent<SpriteRenderer>().sprite.name);
        Game.Wait(1f);
        Assert.Equal(3.5f, Game.HandY, 3);
        Assert.Contains("sound: hit", Game.Output.ToString());
        // A second OnWordCorrect after the smash has ended must neither start another smash nor
        // add points.
        Game.Find<SmashManager>().OnWordCorrect();
        Assert.False(Game.Find<HandManager>().IsSmashing);
        Assert.Equal("100", Game.Text("Score Text"));
    }

    [Fact]
    public void AWrongWordLocksTheBoxesAndShocksTheRobot()
    {
        Game.Load("GamePlay");
        Game.InZone("LAMP");
        // LAMB is wrong for LAMP; the backspace that follows is ignored while the boxes are
        // locked, until they clear about 0.8 s later.
        Game.Step("lamb");
        Assert.Equal(State.Error, Game.Robot);
        Assert.Contains("sound: shock", Game.Output.ToString());
        Game.Step("\b");
        Assert.Equal("LAMB", Game.Boxes);
        Game.Wait(0.8f);
        Assert.Equal("____", Game.Boxes);
        Game.WaitUntil(() => Game.Robot == State.Idle);
    }

    [Fact]
    public void RightWordsSpeedTheBeltUpAndWrongOnesSlowItDown()
    {
        Game.Load("GamePlay");
        var input = Game.Find<WordInputManager>();
        // The input's events are invoked directly, so only their effect on the feed is tested: two
        // right words give speed 2, a third gives 2.5, and two wrong ones bring it back to 2.
        input.onWordCorrect.Invoke();
        input.onWordCorrect.Invoke();
        Assert.Equal(2f, FeedManager.Instance.Speed);
        input.onWordCorrect.Invoke();
        Assert.Equal(2.5f, FeedManager.Instance.Speed);
        input.onWordIncorrect.Invoke();
        input.onWordIncorrect.Invoke();
        Assert.Equal(2f, FeedManager.Instance.Speed);
    }

    [Fact]
    public void AProductPassingUnsmashedCostsOneHundredOnceAndTheQueueMovesOn()
    {
        Game.Load("GamePlay");
        // BOX is never typed; 3 s lets the next product spawn, and once the first passes unsmashed
        // the score is -100.
        ProductManager first = Game.Product("BOX");
        Game.Wait(3f);
        ProductManager second = Host.FindAll<ProductManager>().Last();
        Game.WaitUntil(() => Game.Text("Score Text") == "-100");
        // A second miss of the same product must leave the score unchanged.
        ScoreManager.Instance.RegisterMissed(first);
        Assert.Equal("-100", Game.Text("Score Text"));
        Assert.Same(second, Game.Find<ProductWordQueue>().ActiveProduct);
    }

    [Fact]
    public void TheShiftClockRunsFromNineToSixAndBlinks()
    {
        Game.Load("GamePlay");
        var clock = Game.Find<GameClock>();
        int hours = 0;
        bool up = false;
        // The handlers count events: from 9 to 18 the hour changes nine times.
        clock.OnHourChanged += hour => hours++;
        clock.OnTimeUp += () => up = true;
        Assert.Equal("09:00", Game.Text("Clock Text"));
        Game.Wait(0.5f);
        // Half a second in, the colon is hidden with TextMeshPro alpha tags, which makes the
        // blink.
        Assert.Equal("09<alpha=#00>:<alpha=#FF>00", Game.Text("Clock Text"));
        // One game hour is 60 s here: 60.5 s gives 10:00, and 480 s more gives 18:00.
        Game.Wait(60f);
        Assert.Equal(10, clock.Hour);
        Game.Wait(480f);
        Assert.True(up);
        Assert.Equal(9, hours);
        Assert.Equal("18:00", Game.Text("Clock Text"));
    }

    [Fact]
    public void AtTimeUpTheResultsJudgeTheScoreAndItsButtonsLoad()
    {
        Game.Load("GamePlay");
        // From 17:59, the 61 s wait passes 18:00; time freezes, and a score of 0 gets the fired
        // phrase.
        Game.Find<GameClock>().SetTime(17, 59);
        Game.Wait(61f);
        Assert.Equal(0f, Time.timeScale);
        Assert.StartsWith("You're fired.", Game.Text("Phrase"));
        Game.Click("/restart");
        Assert.Equal("GamePlay", Game.Scene);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("09:00", Game.Text("Clock Text"));
        // The menu button of the results exists only after time-up, so a freshly restarted game
        // has none.
        Assert.Null(Game.Find<ClickButton>("/menu"));
        Game.Find<GameClock>().SetTime(17, 59);
        Game.Wait(61f);
        Game.Click("/menu");
        Assert.Equal("StartMenu", Game.Scene);
    }

    [Fact]
    public void RobotPartsSwitchByStateAndReturnToIdle()
    {
        Game.Load("GamePlay");
        var robot = Game.Find<RobotReaction>();
        // Parts joins the tags of every SkeletonAnimation in the order they are found.
        string Parts() => string.Join(",", Host.FindAll<SkeletonAnimation>().Select(p => p.tag));
        Assert.Equal("base,idle", Parts());
        robot.PlayHit();
        Assert.Equal("base,hit", Parts());
        Game.Wait(0.6f);
        Assert.Equal(State.Idle, robot.State);
        Assert.Equal("base,idle", Parts());
        robot.PlayShock();
        // During the shock only the error part is left, without the base.
        Assert.Equal("error", Parts());
    }
}
