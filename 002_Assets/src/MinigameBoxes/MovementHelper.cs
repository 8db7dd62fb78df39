using System;
using System.Collections;
using UnityEngine;

public static class MovementHelper
{
    /// <summary>
    /// Moves and turns the object from one pose to another over <paramref name="duration"/> seconds,
    /// one step a frame, then runs <paramref name="onDone"/>. With <paramref name="local"/> the poses
    /// are local to the object's parent, else in world space.
    /// </summary>
    public static IEnumerator MoveTo(GameObject target, Vector3 from, Vector3 to, Quaternion fromRotation,
        Quaternion toRotation, bool local, float duration, Action onDone)
    {
        // If the target is destroyed mid-move, the loop ends and onDone is never called.
        var elapsed = 0f;
        while (target != null)
        {
            elapsed += Time.deltaTime;
            // A duration of 0 or less jumps to the end pose on the first frame. The first step
            // already includes one frame's deltaTime.
            var progress = duration > 0f ? Mathf.Clamp(elapsed/duration, 0f, 1f) : 1f;
            var position = Vector3.Lerp(from, to, progress);
            var rotation = Quaternion.Slerp(fromRotation, toRotation, progress);
            if (local)
            {
                target.transform.localPosition = position;
                target.transform.localRotation = rotation;
            }
            else
            {
                target.transform.position = position;
                target.transform.rotation = rotation;
            }

            if (progress >= 1f)
            {
                // onDone runs once, after the end pose has been written.
                SystemHelper.Run(onDone);
                yield break;
            }
            yield return null;
        }
    }
}
