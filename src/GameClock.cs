/*
 * Runs an in-game clock from a start time toward an optional end time, turning real seconds into
 * game minutes and drawing HH:MM with a blinking colon. Each frame it raises OnHourChanged when
 * the hour changes, and on reaching the end it raises OnTimeUp once and then freezes; SetTime
 * resets it.
 */
using UnityEngine;
using TMPro;

public class GameClock : MonoBehaviour
{
    [Header("UI")]
    [SerializeField] private TMP_Text clockText;

    [Header("Start time")]
    [Range(0, 23)] [SerializeField] private int startHour = 9;
    [Range(0, 59)] [SerializeField] private int startMinute = 0;

    [Header("End time")]
    [SerializeField] private bool useEndTime = true;
    [Range(0, 23)] [SerializeField] private int endHour = 18;
    [Range(0, 59)] [SerializeField] private int endMinute = 0;

    [Header("Speed ( 60 = 1 real min)")]
    [SerializeField] private float realSecondsPerGameHour = 60f;

    [SerializeField] private bool blinkColon = true;
    [SerializeField] private float blinkInterval = 0.5f;

    private float gameMinutes;
    /// <summary>
    /// Counted down separately from the wrapped clock, so the end is found even when it lies past
    /// midnight.
    /// </summary>
    private float minutesUntilEnd;
    private bool timeIsUp = false;

    private int lastShownMinute = -1;
    private float blinkTimer = 0f;
    private bool colonVisible = true;

    public event System.Action<int> OnHourChanged;
    public event System.Action OnTimeUp;

    public int Hour => (int)(gameMinutes / 60f) % 24;
    public int Minute => (int)gameMinutes % 60;
    public bool TimeIsUp => timeIsUp;

    private void Awake()
    {
        SetTime(startHour, startMinute);
    }

    private void Update()
    {
        if (timeIsUp) return;

        int oldHour = Hour;
        // With the default 60 real seconds per game hour, one real second adds one game minute.
        float dt = Time.deltaTime * (60f / realSecondsPerGameHour);

        // Check end time BEFORE advancing
        if (useEndTime && dt >= minutesUntilEnd)
        {
            gameMinutes = endHour * 60 + endMinute;
            minutesUntilEnd = 0f;
            timeIsUp = true;
            colonVisible = true;
            Refresh(forceShow: true);

            if (Hour != oldHour) OnHourChanged?.Invoke(Hour);
            OnTimeUp?.Invoke();
            return;
        }

        // Advance time
        gameMinutes += dt;
        minutesUntilEnd -= dt;
        if (gameMinutes >= 1440f) gameMinutes -= 1440f;

        if (Hour != oldHour) OnHourChanged?.Invoke(Hour);

        // Colon blink
        if (blinkColon)
        {
            blinkTimer += Time.deltaTime;
            if (blinkTimer >= blinkInterval)
            {
                blinkTimer = 0f;
                colonVisible = !colonVisible;
                Refresh(forceShow: true);
                return;
            }
        }
        Refresh(forceShow: false);
    }

    private void Refresh(bool forceShow)
    {
        int currentMinute = (int)gameMinutes;
        // Unless forced, redraws only when the whole minute changes, e.g. going from 540.2 to
        // 540.9 leaves the text alone.
        if (!forceShow && currentMinute == lastShownMinute) return;
        lastShownMinute = currentMinute;

        // Alpha tags hide the colon while keeping its width, so the digits do not shift.
        string colon = colonVisible ? ":" : "<alpha=#00>:<alpha=#FF>";
        clockText.text = $"{Hour:00}{colon}{Minute:00}";
    }

    public void SetTime(int hour, int minute)
    {
        gameMinutes = Mathf.Clamp(hour, 0, 23) * 60 + Mathf.Clamp(minute, 0, 59);
        float endTotal = endHour * 60 + endMinute;
        // Start 9:00 (540) and end 18:00 (1080) give 540; start 20:00 gives (1080 − 1200 + 1440) %
        // 1440 = 1320; a start equal to the end means a full day.
        minutesUntilEnd = (endTotal - gameMinutes + 1440f) % 1440f;
        if (minutesUntilEnd == 0f) minutesUntilEnd = 1440f;
        timeIsUp = false;
        colonVisible = true;
        Refresh(forceShow: true);
    }
}
