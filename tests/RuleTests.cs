// The rules the jobs rest on: edge cases and branches of each script, in the GamePlay scene.
using System.Linq;
using UnityEngine;
using Xunit;
using State = RobotReaction.RobotState;

public class RuleTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test starts from a freshly loaded
    /// GamePlay.
    /// </summary>
    public RuleTests() => Game.Load("GamePlay");

    [Fact]
    public void ClockSnapsToTheEndWrapsMidnightAndTakesEqualStartAndEndAsADay()
    {
        var clock = Game.Find<GameClock>();
        // A single 600 s step, far past the end, leaves the clock at 18:00 and not beyond it.
        Host.Step(600f);
        Assert.True(clock.TimeIsUp);
        Assert.Equal((18, 0), (clock.Hour, clock.Minute));
        // Time-up freezes time, so timeScale is set back to 1 before the clock can run again.
        Time.timeScale = 1f;
        // With end hour 6, starting at 22:00 wraps past midnight: 479 minutes reach 05:59, and the
        // 480th ends the day.
        clock.Set("endHour", 6).SetTime(22, 0);
        Host.Step(479f);
        Assert.Equal((5, 59, false), (clock.Hour, clock.Minute, clock.TimeIsUp));
        Host.Step(1f);
        Assert.True(clock.TimeIsUp);
        Time.timeScale = 1f;
        // Equal start and end hours count as a whole day of 1440 minutes, not as zero.
        clock.Set("endHour", 9).SetTime(9, 0);
        Host.Step(1439f);
        Assert.False(clock.TimeIsUp);
        Host.Step(1f);
        Assert.True(clock.TimeIsUp);
    }

    [Fact]
    public void FeedStopsNestAndSpeedStaysInBoundsAndStreaksCount()
    {
        FeedManager feed = FeedManager.Instance;
        // Stops nest: two Stops need two Resumes, and extra Resumes do not bank up, since one Stop
        // afterwards stops the belt again.
        feed.Stop();
        feed.Stop();
        feed.Resume();
        Assert.True(feed.IsStopped);
        feed.Resume();
        feed.Resume();
        feed.Stop();
        Assert.True(feed.IsStopped);
        // Speed is held between 1 and 6.
        for (int i = 0; i < 30; i++) feed.RegisterCorrect();
        Assert.Equal(6f, feed.Speed);
        for (int i = 0; i < 30; i++) feed.RegisterWrong();
        Assert.Equal(1f, feed.Speed);
        // In streak mode, speed starts from 1; a wrong answer breaks the run, and only three right
        // answers in a row add 0.5. The single wrong answers at the end leave 1.5 as it is.
        feed.Set("countOnlyStreaks", true);
        feed.RegisterCorrect();
        feed.RegisterCorrect();
        feed.RegisterWrong();
        feed.RegisterCorrect();
        Assert.Equal(1f, feed.Speed);
        feed.RegisterCorrect();
        feed.RegisterCorrect();
        Assert.Equal(1.5f, feed.Speed);
        feed.RegisterWrong();
        feed.RegisterCorrect();
        feed.RegisterWrong();
        Assert.Equal(1.5f, feed.Speed);
    }

    [Fact]
    public void QueueIgnoresRepeatsDropsEarlyLeaversAndSkipsTheDestroyed()
    {
        // The stopped belt keeps spawned products out of the queue while these are handled.
        FeedManager.Instance.Stop();
        var queue = Game.Find<ProductWordQueue>();
        Collider2D[] p = new[] { "ONE", "TWO", "THREE", "FOUR" }.Select(word =>
        {
            var go = new GameObject(word);
            go.AddComponent<ProductManager>().Set("word", word);
            return (Collider2D)go.AddComponent<BoxCollider2D>();
        }).ToArray();
        // Entry order is ONE, TWO, THREE, FOUR, and the repeated entries are ignored.
        foreach (int i in new[] { 0, 1, 0, 2, 3, 1 }) queue.RegisterEntry(p[i]);
        // THREE leaves before it is reached and TWO is destroyed, so when ONE exits, FOUR is next.
        queue.RegisterExit(p[2]);
        Object.Destroy(p[1].gameObject);
        Game.Step();
        queue.RegisterExit(p[0]);
        Assert.Equal("FOUR", queue.ActiveProduct.Word);
        Game.Step();
        // The boxes are rebuilt a frame later, four for FOUR; with the queue empty there are none.
        Assert.Equal("____", Game.Boxes);
        queue.RegisterExit(p[3]);
        Assert.Null(queue.ActiveProduct);
        Game.Step();
        Assert.Equal("", Game.Boxes);
    }

    [Fact]
    public void BoxesIgnoreBackspaceWhenEmptyAndNonLatinLetters()
    {
        Game.InZone("TEDDY");
        // Backspaces on empty boxes are ignored, and so are é, 1, the space, ж and -; only t
        // lands.
        Game.Step("\b\bé1 ж-t");
        Assert.Equal("T____", Game.Boxes);
    }

    [Fact]
    public void SmashZoneTakesTheLastPauseForLongWordsAndNoLettersWithoutItsProduct()
    {
        // Neither a direct OnLetterTyped call nor typing does anything while the zone holds no
        // product.
        Game.Find<SmashManager>().OnLetterTyped();
        Game.Step("ab");
        Assert.Equal((3.5f, State.Idle, "____"), (Game.HandY, Game.Robot, Game.Boxes));
        // TELEPHONE stops the belt for 5 s, the last pause, so longer words stop no longer.
        Assert.Equal(5f, Game.StopTime("TELEPHONE"), 1);
    }

    [Fact]
    public void ScoreCountsEachProductOnceAndMayGoNegative()
    {
        // Scoring is 100 for the smash, a miss of the same product ignored, then 0 after the other
        // miss and -100 after AddPoints.
        ProductManager smashed = new GameObject("A").AddComponent<ProductManager>(), missed = new GameObject("B").AddComponent<ProductManager>();
        ScoreManager.Instance.RegisterSmash(smashed);
        ScoreManager.Instance.RegisterMissed(smashed);
        Assert.Equal("100", Game.Text("Score Text"));
        ScoreManager.Instance.RegisterMissed(missed);
        ScoreManager.Instance.AddPoints(-100);
        Assert.Equal("-100", Game.Text("Score Text"));
    }

    [Fact]
    public void ResultsPhrasesMeetTheirThresholdsAndADisabledScreenIgnoresTimeUp()
    {
        var results = Game.Find<ResultsScreen>();
        var clock = Game.Find<GameClock>();
        // A disabled screen ignores time-up: time keeps running and no Phrase text appears.
        results.enabled = false;
        clock.SetTime(17, 59);
        Host.Step(61f);
        Assert.Equal((1f, null), (Time.timeScale, Game.Find<TMPro.TMP_Text>("Phrase")));
        results.enabled = true;
        clock.SetTime(17, 59);
        Host.Step(61f);
        // The thresholds are: under 40 fired, 40 to 84 great job, 85 and over promoted.
        foreach (var (score, phrase) in new[] { (39, "You're fired."), (40, "Great job!"), (84, "Great job!"), (85, "You've been promoted") })
        {
            results.ShowEndPhrase(score);
            Assert.StartsWith(phrase, Game.Text("Phrase"));
        }
    }

    [Fact]
    public void RobotDropsHitsDuringTheErrorAndRepeatsItTwice()
    {
        var robot = Game.Find<RobotReaction>();
        // A hit during the error is dropped; the error still holds 3.9 s after the shock and is
        // gone by 4.1 s.
        robot.PlayShock();
        Game.Wait(1f);
        robot.PlayHit();
        Assert.Equal(State.Error, robot.State);
        Assert.DoesNotContain("robot hit", Game.Output.ToString());
        Game.Wait(2.9f);
        Assert.Equal(State.Error, robot.State);
        Game.Wait(0.2f);
        Assert.Equal(State.Idle, robot.State);
    }

    [Fact]
    public void HandIgnoresTapsWhileSmashingAndDustsOnceWhereItReachesTheBelt()
    {
        var hand = Game.Find<HandManager>();
        // The tap during the smash is ignored, so the hand is already at 3.4 after one frame;
        // exactly one dust appears, at y = 0.5, and it is gone a second later.
        hand.StartSmash();
        hand.StartTap();
        Game.Step();
        Assert.Equal(3.4f, Game.HandY, 3);
        Game.Wait(1f);
        Assert.Equal(0.5f, Assert.Single(Host.FindAll<SpriteRenderer>("Dust")).transform.position.y, 3);
        Game.Wait(1f);
        Assert.Empty(Host.FindAll<SpriteRenderer>("Dust"));
    }
}
