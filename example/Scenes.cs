// Builds each scene's objects in code, as its Unity scene would hold them, with blank placeholders for art
// and sound. The example and the tests load the scenes registered here.
using System.Linq;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>A button of the example's scenes; the example clicks it by its object's name.</summary>
public class ClickButton : MonoBehaviour
{
    public UnityEvent onClick;
}

public static class Scenes
{
    /// <summary>
    /// One product template is made for each word, in this order, and all of them go to the
    /// spawner; the words grow from 3 letters (BOX) to 9 (TELEPHONE), one letter more each time.
    /// </summary>
    private static readonly string[] Words = { "BOX", "LAMP", "TEDDY", "KETTLE", "BLENDER", "UMBRELLA", "TELEPHONE" };

    /// <summary>
    /// The order of these calls gives the build indices 0 to 3; calling Register again replaces the
    /// four builders in place rather than adding scenes, because AddScene matches scenes by name.
    /// </summary>
    public static void Register()
    {
        Host.AddScene("StartMenu", StartMenu);
        Host.AddScene("ComicIntro", ComicIntro);
        Host.AddScene("GamePlay", GamePlay);
        Host.AddScene("Credits", Credits);
    }

    private static void StartMenu()
    {
        var menu = Make<SceneSwitcher>("Menu");
        // Each button's object is named after its command, so Program finds it from a typed line
        // such as /start.
        Button("/start", menu.LoadStart);
        Button("/gameplay", menu.LoadGameplay);
        Button("/credits", menu.LoadCredits);
        Button("/comic", menu.LoadComic);
        Button("/quit", menu.Quit);
    }

    private static void ComicIntro()
    {
        // The pages are named Page 1 to Page 3, and Program prints the name of the first active
        // Image, so the page it reports depends on which of them are active.
        GameObject[] pages = Enumerable.Range(1, 3).Select(i => Make<Image>("Page " + i).gameObject).ToArray();
        // Set writes the serialized field by name through reflection and throws if the class has
        // no field of that name, so the names passed here must match the fields of ComicPages.
        Button("/next", Make<ComicPages>("Comic").Set("pages", pages).Next);
        Make<SceneSwitcher>("Escape").Set("escapeToStart", true);
    }

    private static void Credits()
    {
        Make<TextMeshProUGUI>("Credits").text = "Made by the team. Thanks for playing!";
        Make<SceneSwitcher>("Escape").Set("escapeToStart", true);
    }

    // Products ride left along the belt (y 1) past the check area, the smash zone under the hand and the
    // not-valid area; the active product reaches the not-valid area before the next one, at least 4 units
    // behind at the default speed and spawn interval, enters the smash zone.
    private static void GamePlay()
    {
        var feed = Make<FeedManager>("Feed");
        // The belt's box is 8000 wide around x 3000, so it spans x -1000 to 7000 and y -0.5 to
        // 0.5; because it is not a trigger, it can pair only with trigger boxes in the host's
        // checks.
        var belt = Make<FeedMovement>("Belt", new Vector3(3000f, 0f, 0f));
        belt.tag = "Feed";
        Box(belt, new Vector2(8000f, 1f), trigger: false);

        // An inactive parent keeps the templates from waking and keeps them out of Find and the
        // trigger checks; copies made under an active parent come out active.
        var templates = new GameObject("Templates");
        templates.SetActive(false);
        ProductManager[] products = Words.Select(word => Product(word, templates.transform)).ToArray();
        Make<SpawnManager>("Spawner", new Vector3(10f, 1f, 0f))
            .Set("productPrefabs", products)
            .Set("spawnParent", new GameObject("Products").transform);

        var queue = Make<ProductWordQueue>("Queue");
        var input = Make<WordInputManager>("Letter Boxes");
        queue.Set("wordInput", input);
        // With these centres and widths, the check area covers x 0 to 7, the smash zone made
        // further down covers x -1.5 to 0 and the not-valid area covers x -2.5 to -1.5, so the
        // three meet edge to edge.
        Box(Make<CheckBoxArea>("Check Area", new Vector3(3.5f, 1f, 0f)).Set("queueManager", queue), new Vector2(7f, 1f));
        Box(Make<CheckNotValidArea>("Not Valid Area", new Vector3(-2f, 1f, 0f)).Set("queueManager", queue), Vector2.one);

        // The hand's box is 2 by 1 at y 3.5, so it spans y 3 to 4, above the products riding at y
        // 1.
        var hand = Make<HandManager>("Hand", new Vector3(-0.25f, 3.5f, 0f));
        Box(hand, new Vector2(2f, 1f));
        // The AudioSource can be added after HandManager because, during a scene build, no script
        // wakes until the whole scene is built and its fields are set.
        hand.gameObject.AddComponent<AudioSource>();
        // The dust template is named Dust, and copies keep that name; Program looks for that name
        // to print dust while a copy is active.
        var dust = Make<SpriteRenderer>("Dust", parent: templates.transform).gameObject;
        hand.Set("hitClip", Clip("hit")).Set("tapClip", Clip("tap")).Set("dustPrefab", dust);

        var robot = Make<RobotReaction>("Robot", new Vector3(-6f, 3f, 0f));
        robot.Set("audioSource", robot.gameObject.AddComponent<AudioSource>())
            .Set("hitSound", Clip("robot hit")).Set("shockSound", Clip("shock"));
        foreach (string tag in new[] { "base", "idle", "hit", "error" })
        {
            var part = Make<SkeletonAnimation>("Robot " + tag, parent: robot.transform);
            part.tag = tag;
            part.AnimationName = tag;
        }

        var smash = Make<SmashManager>("Smash Zone", new Vector3(-0.75f, 1f, 0f))
            .Set("hand", hand).Set("wordInput", input).Set("queue", queue).Set("robot", robot);
        Box(smash, new Vector2(1.5f, 1f));

        // Program reads the clock and the score from the objects named Clock Text and Score Text.
        var clock = Make<GameClock>("Clock").Set("clockText", Make<TextMeshProUGUI>("Clock Text"));
        Make<ScoreManager>("Score").Set("scoreText", Make<TextMeshProUGUI>("Score Text"));
        var panel = new GameObject("Results Panel");
        // The phrase and the two buttons are children of the panel, so Find, which skips inactive
        // objects, sees them only while the panel is active.
        var results = Make<ResultsScreen>("Results")
            .Set("clock", clock).Set("resultsPanel", panel).Set("endPhraseText", Make<TextMeshProUGUI>("Phrase", parent: panel.transform));
        Button("/restart", results.Restart, panel.transform);
        Button("/menu", () => results.LoadMenu("StartMenu"), panel.transform);
        Make<SceneSwitcher>("Escape").Set("escapeToStart", true);

        // The events are wired after every object exists; a wrong word goes both to the feed and
        // to the robot's shock.
        input.onLetterTyped.AddListener(smash.OnLetterTyped);
        input.onWordCorrect.AddListener(smash.OnWordCorrect);
        input.onWordCorrect.AddListener(feed.RegisterCorrect);
        input.onWordIncorrect.AddListener(feed.RegisterWrong);
        input.onWordIncorrect.AddListener(robot.PlayShock);
    }

    private static ProductManager Product(string word, Transform parent)
    {
        // Each template shows the sprite named whole, and its movement script holds the one named
        // smashed, which is the name Program checks to print SMASHED.
        var product = Make<ProductManager>(word, parent: parent).Set("word", word);
        var look = product.gameObject.AddComponent<SpriteRenderer>();
        look.sprite = new Sprite { name = "whole" };
        product.gameObject.AddComponent<ProductMovementManager>()
            .Set("newSprite", new Sprite { name = "smashed" }).Set("spriteRenderer", look);
        product.gameObject.AddComponent<Rigidbody2D>();
        // Products get solid boxes, so in the host's checks they pair only with the trigger areas,
        // the smash zone and the hand, not with each other or the belt.
        Box(product, Vector2.one, trigger: false);
        return product;
    }

    private static T Make<T>(string name, Vector3 position = default, Transform parent = null) where T : Component
    {
        // The object is parented before its position is set, so position is taken as a world
        // position; the component is added last, once the object is placed.
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        return go.AddComponent<T>();
    }

    private static void Box(Component owner, Vector2 size, bool trigger = true)
    {
        var box = owner.gameObject.AddComponent<BoxCollider2D>();
        box.size = size;
        box.isTrigger = trigger;
    }

    private static void Button(string command, UnityAction click, Transform parent = null) =>
        Make<ClickButton>(command, parent: parent).onClick.AddListener(click);

    private static AudioClip Clip(string name) => new AudioClip { name = name };
}
