/*
 * Holds the single shared conveyor speed that the feed and product movers read each frame, plus a
 * stop counter that halts them. Correct and wrong answers are tallied, and each time a tally
 * reaches its threshold it resets and nudges the speed up or down within the min/max range.
 */
using UnityEngine;

public class FeedManager : MonoBehaviour
{
    // Singleton
    public static FeedManager Instance {get; private set;}
    
    // Speed
    [SerializeField] private float speed = 2f;
    [SerializeField] private float minSpeed = 1f;
    [SerializeField] private float maxSpeed = 6f;
    public float Speed => speed;

    // Speed up/down
    [Min(1)] [SerializeField] private int correctAnswersToSpeedUp = 3;
    [SerializeField] private float speedUpAmount = 0.5f;
    [Min(1)] [SerializeField] private int wrongAnswersToSlowDown = 2;
    [SerializeField] private float slowDownAmount = 0.5f;

    // use count of solely correct/wrong answers in a row (so no halting speed ups/downs to not keep switching speeds)
    [SerializeField] private bool countOnlyStreaks = false;

    [SerializeField] private bool debugLogs = true;

    /// <summary>
    /// Counts nested stops, so two Stop calls need two Resume calls before movement continues;
    /// Resume never drops the count below zero.
    /// </summary>
    private int _stopCount = 0;
    public bool IsStopped => _stopCount > 0;

    private int _correctCount = 0;
    private int _wrongCount = 0;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        // Keeps a starting speed set in the inspector inside the allowed range, e.g. 8 with a max
        // of 6 starts at 6.
        speed = Mathf.Clamp(speed, minSpeed, maxSpeed);
    }

    private void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    public void Stop() => _stopCount++;
    public void Resume() => _stopCount = Mathf.Max(0, _stopCount - 1);

    public void RegisterCorrect()
    {
        _correctCount++;
        // In streak mode a correct answer wipes the wrong tally; otherwise both tallies build
        // independently, so correct, wrong, correct, correct still speeds up on the third correct
        // with the default of 3.
        if (countOnlyStreaks) _wrongCount = 0;

        if (_correctCount >= correctAnswersToSpeedUp)
        {
            _correctCount = 0;
            ChangeSpeed(speedUpAmount);
        }
    }

    public void RegisterWrong()
    {
        _wrongCount++;
        if (countOnlyStreaks) _correctCount = 0;

        if (_wrongCount >= wrongAnswersToSlowDown)
        {
            _wrongCount = 0;
            ChangeSpeed(-slowDownAmount);
        }
    }

    private void ChangeSpeed(float delta)
    {
        speed = Mathf.Clamp(speed + delta, minSpeed, maxSpeed);
    }
}
