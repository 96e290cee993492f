/*
 * Keeps the single running score, adding points for smashed products and subtracting a penalty for
 * missed ones, and mirrors it into a text field through a format string.
 */
using UnityEngine;
using TMPro;

public class ScoreManager : MonoBehaviour
{
    public static ScoreManager Instance {get; private set;}

    [SerializeField] private TMP_Text scoreText;

    [SerializeField] private int pointsSmashed = 100;
    [SerializeField] private int pointsMissed = 100;   // penalty for passing

    public int Score {get; private set;}

    [SerializeField] private string scoreFormat = "{0}";

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        Score = 0;
        UpdateText();
    }

    private void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    public void RegisterSmash(ProductManager product)
    {
        // Each product is scored once: after it is marked resolved, a later smash or miss for it
        // is ignored, so a smashed product that still reaches the miss area costs nothing.
        if (product == null || product.IsResolved) return;
        product.MarkResolved();
        AddPoints(pointsSmashed);
    }

    public void RegisterMissed(ProductManager product)  // CheckNotValidArea
    {
        if (product == null || product.IsResolved) return;
        product.MarkResolved();
        AddPoints(-pointsMissed);
    }

    public void AddPoints(int amount)
    {
        Score += amount;
        UpdateText();
    }

    private void UpdateText()
    {
        if (scoreText != null)
            scoreText.text = string.Format(scoreFormat, Score);
    }
}
