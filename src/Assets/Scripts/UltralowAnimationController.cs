/*
 * Chooses an idle, walk or run loop from how far this object moved between physics steps, so the
 * clip follows movement driven by other code. FixedUpdate smooths the per-step distance with a
 * lerp, compares it to the two thresholds and cross-fades only when the status changes.
 */
using UnityEngine;

public class UltralowAnimationController : MonoBehaviour
{
    private enum AnimationStatus
    {
        Idle,
        Walk,
        Run
    }
    
    public bool IsGoalKeeper = false;
    /// <summary>
    /// Thresholds are distances per fixed step, not per second.
    /// </summary>
    public float WalkThreshold = 0.01f;
    public float RunThreshold = 1.0f;
    public float SmoothFactor = 0.1f;

    private Animation anim = null;
    private Transform mTransform = null;

    private AnimationStatus mStatus;
    private Vector3 lastPosition;
    private float curSpeed = 0f;

    private void Awake()
    {
        anim = GetComponent<Animation>();
        mTransform = GetComponent<Transform>();

        Reset();
    }

    /// <summary>
    /// Takes the current position as the baseline so the first FixedUpdate does not read a jump
    /// from the origin.
    /// </summary>
    private void Reset()
    {
        lastPosition = mTransform.position;
        curSpeed = 0f;
        mStatus = AnimationStatus.Idle;
        anim.Play(GetIdleAnim());
    }

    private string GetIdleAnim()
    {
        return "ultralow_prepared_loop";
    }

    private void FixedUpdate()
    {
        Vector3 nextPosition = mTransform.position;

        // Moves the smoothed speed a fraction SmoothFactor toward this step's distance: with 0.1
        // and a steady 0.05 per step it goes 0.005, 0.0095, 0.01355, so Walk starts on the third
        // step.
        curSpeed = Mathf.Lerp(curSpeed, (nextPosition - lastPosition).magnitude, SmoothFactor);

        lastPosition = nextPosition;

        AnimationStatus newStatus = AnimationStatus.Idle;

        if (curSpeed > WalkThreshold)
        {
            newStatus = AnimationStatus.Walk;
        }

        // Checked after the walk test so a speed above both thresholds ends as Run.
        if (curSpeed > RunThreshold)
        {
            newStatus = AnimationStatus.Run;
        }

        if (newStatus != mStatus)
        {
            ChangeAnimStatus(newStatus);
        }
    }

    private void ChangeAnimStatus(AnimationStatus st)
    {
        mStatus = st;

        switch (mStatus)
        {
            case AnimationStatus.Idle:
                anim.CrossFade(GetIdleAnim());
                break;
            case AnimationStatus.Walk:
                anim.CrossFade("ultralow_walk_loop", 0.3f);
                break;
            case AnimationStatus.Run:
                anim.CrossFade("ultralow_run_loop", 0.3f);
                break;
        }
    }
}
