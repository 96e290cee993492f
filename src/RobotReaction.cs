/*
 * Drives a robot built from Spine skeleton parts, grouped by tag into base, idle, hit and error
 * sets, through the Idle, Hit and Error states. Each state change shows or hides the groups and
 * restarts the animations that need it. Hit and Error each register a completion handler that
 * returns the robot to Idle. A version counter makes handlers from superseded states do nothing,
 * so a late completion cannot cut a newer state short.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

public class RobotReaction : MonoBehaviour
{
    public enum RobotState { Idle, Hit, Error }
    public RobotState State { get; private set; } = RobotState.Idle;

    [SerializeField] private float errorTimeScale = 0.5f;
    [SerializeField] private float hitTimeScale = 2f;
    /// <summary>
    /// How many times the error animation must complete before returning to Idle; above 1 the error
    /// animation loops.
    /// </summary>
    [SerializeField] private int errorRepeats = 2;

    [SerializeField] private bool errorBlocksHit = true;

    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip shockSound, hitSound;

    private readonly List<SkeletonAnimation> _basePart = new List<SkeletonAnimation>();
    private readonly List<SkeletonAnimation> _idlePart = new List<SkeletonAnimation>();
    private readonly List<SkeletonAnimation> _hitPart = new List<SkeletonAnimation>();
    private readonly List<SkeletonAnimation> _errorPart = new List<SkeletonAnimation>();

    private int _stateVersion = 0;
    /// <summary>
    /// Makes the first SetState play every shown group from the start, even parts that were already
    /// active in the scene.
    /// </summary>
    private bool _firstRun = true;

    private void Awake()
    {
        CollectParts();
    }

    private void Start()
    {
        SetState(RobotState.Idle, force: true);
        _firstRun = false;
    }

    public void PlayIdle()
    {
        SetState(RobotState.Idle);
    }

    public void PlayHit()
    {
        // While an error plays, hits are dropped entirely, sound included, if errorBlocksHit is
        // set.
        if (errorBlocksHit && State == RobotState.Error) return;

        if (audioSource != null && hitSound != null)
        {
            audioSource.PlayOneShot(hitSound);
        }
        // Forced so that a hit arriving during a hit replays the hit animation from the start.
        SetState(RobotState.Hit, force: true);
    }

    public void PlayShock()
    {
        if (audioSource != null && shockSound != null)
        {
            audioSource.PlayOneShot(shockSound);
        }
        SetState(RobotState.Error, force: true);
    }

    // creates and sorts the 4 parts (base body, idle animations, hit body, and error body)
    private void CollectParts()
    {
        SkeletonAnimation[] all = GetComponentsInChildren<SkeletonAnimation>(true);
        foreach (SkeletonAnimation animation in all)
        {
            // Parts whose tag chain matches none of the four names are left out of every group and
            // are never toggled.
            string tag = FindPartTag(animation.transform);
            if (tag == "base") _basePart.Add(animation);
            else if (tag == "idle") _idlePart.Add(animation);
            else if (tag == "hit") _hitPart.Add(animation);
            else if (tag == "error") _errorPart.Add(animation);
        }
    }

    private string FindPartTag(Transform t)
    {
        // Walks up from the part, checking each object's tag case-insensitively, and stops before
        // the robot's own transform, so the nearest tagged ancestor below the root decides the
        // group.
        while (t != null && t != transform)
        {
            string tag = t.tag.ToLowerInvariant();
            if (tag == "base" || tag == "idle" || tag == "hit" || tag == "error") return tag;
            t = t.parent;
        }
        return null;
    }

    private void SetState(RobotState newState, bool force = false)
    {
        if (!force && State == newState) return;
        State = newState;

        // increase the state depending on what its doing so it doesnt overlap itself
        _stateVersion++;

        // base, idle and hit stay on while no error
        bool bodyOn = newState == RobotState.Idle || newState == RobotState.Hit;
        // Base and idle keep playing without a restart when they are already on, so switching from
        // Idle to Hit leaves the base body's loop running while the idle set is hidden.
        SetGroup(_basePart, bodyOn, loop: true, restartIfAlreadyOn: false);
        SetGroup(_idlePart, newState == RobotState.Idle, loop: true, restartIfAlreadyOn: false);

        TrackEntry hitEntry = SetGroup(_hitPart, newState == RobotState.Hit, loop: false, restartIfAlreadyOn: true, timeScale: hitTimeScale);

        // repeat if needed
        bool errorLoops = errorRepeats > 1;
        // Example: errorRepeats 2 loops the error clip, and Complete fires at the end of each
        // pass, so Idle returns after the second pass; with 1 the clip plays once.
        TrackEntry errorEntry = SetGroup(_errorPart, newState == RobotState.Error, loop: errorLoops, restartIfAlreadyOn: true, timeScale: errorTimeScale); // loop via repeat when errorRepeats > 1

        if (newState == RobotState.Hit)
        {
            ReturnToIdleWhenDone(hitEntry, completesNeeded: 1);
        }
        else if (newState == RobotState.Error)
        {
            ReturnToIdleWhenDone(errorEntry, completesNeeded: errorRepeats);
        }
    }

    private TrackEntry SetGroup(List<SkeletonAnimation> parts, bool on, bool loop, bool restartIfAlreadyOn, float timeScale = 1f)
    {
        TrackEntry firstEntry = null;
        foreach (SkeletonAnimation part in parts)
        {
            if (part == null) continue;

            bool wasOn = part.gameObject.activeSelf;
            part.gameObject.SetActive(on);

            if (on && (!wasOn || restartIfAlreadyOn || _firstRun))
            {
                TrackEntry entry = PlayFromStart(part, loop);
                if (entry != null) entry.TimeScale = timeScale;
                if (firstEntry == null) firstEntry = entry;
            }
        }
        // Only the first part's entry is returned, so the return to Idle follows that part's
        // timing alone.
        return firstEntry;
    }

    // go back to Idle once an animation's been played completesNeeded times (anchoring it to the track entry, good in case it's already playing)
    private void ReturnToIdleWhenDone(TrackEntry entry, int completesNeeded)
    {
        if (entry == null)
        {
            SetState(RobotState.Idle);
            return;
        }

        // Captured per call; if another SetState runs before the completions add up, the counter
        // has moved on and this handler never changes state.
        int version = _stateVersion;
        int completed = 0;

        entry.Complete += (TrackEntry _) =>
        {
            completed++;
            if (completed >= completesNeeded && version == _stateVersion)
            {
                SetState(RobotState.Idle);
            }
        };
    }

    private static TrackEntry PlayFromStart(SkeletonAnimation part, bool loop)
    {
        // Parts with no animation state or no animation name are still shown by SetGroup but are
        // not played.
        if (part.AnimationState == null) return null;
        string animName = part.AnimationName;
        if (string.IsNullOrEmpty(animName)) return null;
        return part.AnimationState.SetAnimation(0, animName, loop);
    }

    private void ReturnToIdleWhenDone(TrackEntry entry)
    {
        if (entry == null)
        {
            SetState(RobotState.Idle);
            return;
        }

        int version = _stateVersion;

        entry.Complete += (TrackEntry _) =>
        {
            if (version == _stateVersion)
            {
                SetState(RobotState.Idle);
            }
        };
    }
}
