// Plays the engine's part from a terminal: loads the scenes, steps frames and takes typed input a line at a
// time, then prints what the screen shows.
//   /wait S    runs S seconds of frames of 0.02 s
//   /esc       one frame with Escape pressed
//   /start /gameplay /credits /comic /quit /next /restart /menu    click that button of the scene
//   any other line: its characters are typed in one frame, \b in it as a backspace
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

const float Frame = 0.02f;

Scenes.Register();
SceneManager.LoadScene("StartMenu");
Step();
Show();

string line;
while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
{
    if (line.StartsWith("/wait "))
    {
        int frames = (int)Math.Round(float.Parse(line.Substring(6), CultureInfo.InvariantCulture) / Frame);
        for (int i = 0; i < frames; i++) Step();
    }
    else if (line == "/esc")
    {
        Step("", KeyCode.Escape);
    }
    else if (line.StartsWith("/"))
    {
        ClickButton button = Host.Find<ClickButton>(line);
        if (button == null)
        {
            Console.WriteLine($"There is no {line} button here.");
            continue;
        }
        button.onClick.Invoke();
        Step();
    }
    else
    {
        Step(line.Replace("\\b", "\b"));
    }
    if (!Host.QuitRequested) Show();
}
Console.WriteLine("Bye.");

// A frame that loads a scene is followed by the new scene's first frame, before the screen shows it.
static void Step(string typed = "", params KeyCode[] keys)
{
    int loads = Host.SceneLoads;
    Host.Step(Frame, typed, keys);
    if (Host.SceneLoads != loads) Host.Step(Frame);
}

static void Show()
{
    string scene = SceneManager.GetActiveScene().name;
    Console.WriteLine($"[{scene}]");
    if (scene == "ComicIntro") Console.WriteLine($"  showing {Host.Find<UnityEngine.UI.Image>()?.name}");
    if (scene == "Credits") Console.WriteLine($"  {Host.Find<TMP_Text>().text}");
    if (scene != "GamePlay") return;

    // The hidden colon of the clock's blink stays in the text at zero alpha.
    string clock = Host.Find<TMP_Text>("Clock Text").text.Replace("<alpha=#00>:<alpha=#FF>", " ");
    Console.WriteLine($"  clock {clock}   score {Host.Find<TMP_Text>("Score Text").text}");
    var boxes = Host.Find<WordInputManager>();
    if (boxes.GetComponentInChildren<CanvasGroup>().alpha > 0f)
        Console.WriteLine("  boxes " + string.Concat(boxes.GetComponentsInChildren<TMP_Text>().Select(t => $"[{(t.text == "" ? " " : t.text)}]")));
    var products = Host.FindAll<ProductManager>()
        .Select(p => $"{p.Word} x={p.transform.position.x.ToString("0.00", CultureInfo.InvariantCulture)}{(p.GetComponent<SpriteRenderer>().sprite.name == "smashed" ? " SMASHED" : "")}");
    Console.WriteLine($"  belt: {string.Join(", ", products)}");
    FeedManager feed = FeedManager.Instance;
    HandManager hand = Host.Find<HandManager>();
    Console.WriteLine($"  speed {feed.Speed.ToString("0.0", CultureInfo.InvariantCulture)}{(feed.IsStopped ? " stopped" : "")}" +
        $"   hand y={hand.transform.position.y.ToString("0.00", CultureInfo.InvariantCulture)}{(hand.IsSmashing ? " smashing" : "")}" +
        $"   robot {Host.Find<RobotReaction>().State}{(Host.Find<SpriteRenderer>("Dust") != null ? "   dust" : "")}");
    TMP_Text phrase = Host.Find<TMP_Text>("Phrase");
    if (phrase != null) Console.WriteLine($"  RESULTS: {phrase.text}");
}
