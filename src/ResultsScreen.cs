/*
 * Shows the end-of-day results when the clock reports time up. It freezes time and audio, frees
 * the cursor, raises the results panel above its siblings and picks a closing phrase from the
 * final score. Restart and LoadMenu undo the freeze before loading a scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class ResultsScreen : MonoBehaviour
{
    [SerializeField] private GameClock clock;
    [SerializeField] private GameObject resultsPanel;

    [SerializeField] private TMP_Text endPhraseText;
    [SerializeField] private int fireThreshold = 40;
    [SerializeField] private int promoteThreshold = 85;
    [TextArea] [SerializeField] private string firedPhrase = "You're fired. Please return your battery at the front desk.";
    [TextArea] [SerializeField] private string neutralPhrase = "Great job! That's what we tell everyone. See you tomorrow.";
    [TextArea] [SerializeField] private string promotedPhrase = "You've been promoted to Senior Destroyer. Same pay, better title.";

    /// <summary>
    /// Static, so it outlives a scene reload; Awake and ResumeGlobals both clear it.
    /// </summary>
    public static bool IsGameOver { get; private set; } = false;

    private void Awake()
    {
        IsGameOver = false;
        if (resultsPanel != null) resultsPanel.SetActive(false);
    }

    /// <summary>
    /// Subscribes only while enabled, so a disabled screen ignores the clock's time-up event.
    /// </summary>
    private void OnEnable() => clock.OnTimeUp += ShowResults;
    private void OnDisable() => clock.OnTimeUp -= ShowResults;

    private void ShowResults()
    {
        IsGameOver = true;
        Time.timeScale = 0f;    // pause game
        AudioListener.pause = true;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        resultsPanel.SetActive(true);
        resultsPanel.transform.SetAsLastSibling();

        ShowEndPhrase(ScoreManager.Instance.Score);
    }

    // public
    public void ShowEndPhrase(int score)
    {
        if (endPhraseText == null) return;
        // With the defaults, a score of 39 is fired, 40 through 84 is neutral, and 85 or more is
        // promoted.
        if (score < fireThreshold) endPhraseText.text = firedPhrase;
        else if (score >= promoteThreshold) endPhraseText.text = promotedPhrase;
        else endPhraseText.text = neutralPhrase;
    }

    public void Restart()
    {
        // Time scale and audio pause are global and would stay frozen in the reloaded scene
        // without this reset.
        ResumeGlobals();
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void LoadMenu(string sceneName)
    {
        ResumeGlobals();
        SceneManager.LoadScene(sceneName);
    }

    private static void ResumeGlobals()
    {
        Time.timeScale = 1f;
        AudioListener.pause = false;
        IsGameOver = false;
    }
}
