using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Fades the screen through the full-screen sprite it sits on: "out" covers the screen,
/// "in" uncovers it. While the sprite shows, it takes the taps; uncovered, it is hidden.
/// </summary>
public class FaderScript : MonoBehaviour
{
    private const float Duration = 0.5f;

    private int fade;

    private GuiSprite Sprite
    {
        get { return GetComponent<GuiSprite>(); }
    }

    public void In(Action onComplete)
    {
        Run(InWait(), onComplete);
    }

    public void InInstant()
    {
        fade++;
        Sprite.Alpha = 0;
        Sprite.Visible = false;
    }

    public IEnumerator InWait()
    {
        return Fade(0);
    }

    public void Out(Action onComplete)
    {
        Run(OutWait(), onComplete);
    }

    public IEnumerator OutWait()
    {
        return Fade(1);
    }

    // Moves the sprite's alpha to the target over the duration and hides the sprite once the
    // screen is uncovered; a newer fade stops this one.
    private IEnumerator Fade(float target)
    {
        int current = ++fade;
        Sprite.Visible = true;

        IEnumerator interpolator = Interpolator.Lerp(Sprite.Alpha, target, Duration * Mathf.Abs(target - Sprite.Alpha));
        while (interpolator.MoveNext() && current == fade)
        {
            Sprite.Alpha = (float) interpolator.Current;
            yield return null;
        }

        if (current == fade && target == 0)
        {
            Sprite.Visible = false;
        }
    }

    private void Run(IEnumerator fading, Action onComplete)
    {
        gameObject.SetActive(true);
        StartCoroutine(RunThen(fading, onComplete));
    }

    private IEnumerator RunThen(IEnumerator fading, Action onComplete)
    {
        while (fading.MoveNext())
        {
            yield return fading.Current;
        }
        SystemHelper.Run(onComplete);
    }
}
