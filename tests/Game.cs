// Runs the game as the example joins it: the example's scenes, frames of 0.02 s and typed input.
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The stand-in's scene, time scale and singletons are shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
    public const float Frame = 0.02f;

    /// <summary>What the game printed since the scene was loaded (log lines and sounds).</summary>
    public static StringWriter Output;

    /// <summary>A fresh scene, after its first frame.</summary>
    public static void Load(string scene)
    {
        Scenes.Register();
        Time.timeScale = 1f;
        AudioListener.pause = false;
        SceneManager.LoadScene(scene);
        Step();
        Step();
        Console.SetOut(Output = new StringWriter());
    }

    public static void Step(string typed = "", params KeyCode[] keys) => Host.Step(Frame, typed, keys);

    public static void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / Frame); i++) Step();
    }

    public static void WaitUntil(Func<bool> done)
    {
        for (int i = 0; i < 5000 && !done(); i++) Step();
        Assert.True(done());
    }

    public static T Find<T>(string name = null) => Host.Find<T>(name);
    public static string Scene => SceneManager.GetActiveScene().name;
    public static string Text(string name) => Find<TMP_Text>(name).text;
    public static float HandY => Find<HandManager>().transform.position.y;
    public static RobotReaction.RobotState Robot => Find<RobotReaction>().State;

    public static void Click(string button)
    {
        Find<ClickButton>(button).onClick.Invoke();
        Step();
    }

    /// <summary>The letter boxes, '_' for an empty one.</summary>
    public static string Boxes =>
        string.Concat(Find<WordInputManager>().GetComponentsInChildren<TMP_Text>().Select(t => t.text == "" ? "_" : t.text));

    public static bool BoxesShown => Find<WordInputManager>().GetComponentInChildren<CanvasGroup>().alpha > 0f;

    /// <summary>The product spawned last, given the word before it reaches the check area.</summary>
    public static ProductManager Product(string word) => Host.FindAll<ProductManager>().Last().Set("word", word);

    /// <summary>The product spawned last, given the word, once it has stopped the belt in the smash zone.</summary>
    public static ProductManager InZone(string word)
    {
        ProductManager product = Product(word);
        WaitUntil(() => FeedManager.Instance.IsStopped);
        Step();
        return product;
    }

    /// <summary>How long a product of this word stops the belt, in seconds.</summary>
    public static float StopTime(string word)
    {
        InZone(word);
        int frames = 1;
        for (; FeedManager.Instance.IsStopped; frames++) Step();
        return frames * Frame;
    }
}
