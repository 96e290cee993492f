/*
 * Loads the start, gameplay, credits or comic scene by name from button events, or quits, and can
 * also return to the start scene on Escape.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneSwitcher : MonoBehaviour
{
    [SerializeField] private bool escapeToStart = false;

    private void Update()
    {
        if (escapeToStart && Input.GetKeyDown(KeyCode.Escape))
        {
            LoadStart();
        }
    }

    [SerializeField] private string startScene = "StartMenu";
    [SerializeField] private string gameplayScene = "GamePlay";
    [SerializeField] private string creditsScene = "Credits";
    [SerializeField] private string comicScene = "ComicIntro";

    // called via UnityEvent from buttons:
    public void LoadStart() => Load(startScene);
    public void LoadGameplay() => Load(gameplayScene);
    public void LoadCredits() => Load(creditsScene);
    public void LoadComic() => Load(comicScene);
    public void Quit() => Application.Quit();

    private void Load(string sceneName)
    {
        // Undoes the time and audio freeze that ResultsScreen applies, since both are global and
        // survive scene loads.
        Time.timeScale = 1f;
        AudioListener.pause = false;
        SceneManager.LoadScene(sceneName);
    }

}
