using System.Collections;
using UnityEngine;

/// <summary>
/// Time-based interpolation for animations that are driven frame by frame.
/// </summary>
public static class Interpolator
{
    /// <summary>
    /// Yields, once per frame, the value going from <paramref name="from"/> to <paramref name="to"/>
    /// over <paramref name="seconds"/> of game time (boxed floats), ending with <paramref name="to"/>.
    /// With <paramref name="smooth"/> the value eases in and out.
    /// </summary>
    public static IEnumerator Lerp(float from, float to, float seconds, bool smooth = false)
    {
        for (float elapsed = 0; elapsed < seconds; elapsed += Time.deltaTime)
        {
            float progress = elapsed / seconds;
            yield return Mathf.Lerp(from, to, smooth ? Mathf.SmoothStep(0, 1, progress) : progress);
        }

        yield return to;
    }

    /// <summary>
    /// Splits a progress of 0..1 into <paramref name="count"/> equal phases and returns the progress
    /// (0..1) inside the phase numbered <paramref name="phase"/> (from 1), which lasts
    /// <paramref name="length"/> phases.
    /// </summary>
    public static float Phase(float progress, int phase, int count, int length = 1)
    {
        float start = (phase - 1) / (float) count;
        float duration = length / (float) count;

        return Mathf.Clamp((progress - start) / duration, 0, 1);
    }
}
