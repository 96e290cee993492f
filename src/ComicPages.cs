using UnityEngine;
using UnityEngine.SceneManagement;

public class ComicPages : MonoBehaviour
{
    [SerializeField] private GameObject[] pages = new GameObject[3];
    [SerializeField] private string nextSceneName = "GamePlay";
    private int index;
    private bool finished;

    private void Start()
    {
        // With no pages there is nothing to show, so Start stops here.
        if (pages == null || pages.Length == 0)
        {
            enabled = false;
            return;
        }
        ShowPage(0);
    }

    // hide previous one to show the next one (only shows previous one until finished showing it)
    public void Next()
    {
        // Blocks a second LoadScene from repeated clicks while the scene loads.
        if (finished) return;

        // Next on the last page loads the next scene instead of advancing.
        if (index + 1 < pages.Length)
        {
            ShowPage(index + 1);
        }
        else
        {
            finished = true;
            SceneManager.LoadScene(nextSceneName);
        }
    }

    private void ShowPage(int newIndex)
    {
        index = newIndex;
        for (int i = 0; i < pages.Length; i++)
        {
            // Null slots are skipped but still count as pages to step through.
            if (pages[i] != null)
                pages[i].SetActive(i == index);  // only show the active page
        }
    }
}
