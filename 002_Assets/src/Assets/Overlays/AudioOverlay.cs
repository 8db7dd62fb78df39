/*
 * Plays an AudioObject as a coroutine while showing a full-screen overlay with a bobbing sound
 * icon. Tapping anywhere sets a skip flag, which pauses the audio and asks a Yes/No question
 * through the game's choice system. Start builds the tap region and the icon, then hides the
 * container. Create must be used so that the GameManager is set before Play asks for a choice.
 */
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;

public class AudioOverlay : Overlay
{
    private bool alreadyPlaying;
    private GameManager game;
    private bool skip;
    private GuiSprite audioIcon;
    private float baseY;

    public static AudioOverlay Create(GuiContainer parent, GameManager game)
    {
        var overlay = Create<AudioOverlay>(parent, "AudioOverlay");
        overlay.Initialize(game);
        return overlay;
    }

    public IEnumerator Play(AudioObject audio)
    {
        // A second Play while one is running ends at once, without starting or destroying the
        // audio passed in.
        if (alreadyPlaying)
        {
            yield break;
        }

        alreadyPlaying = true;
        skip = false;

        Container.Visible = true;
        audio.Start();

        while (!audio.IsFinished)
        {
            if (skip)
            {
                skip = false;
                Container.Visible = false;
                audio.Pause();

                game.Choices.AddChoice(0, "Yes");
                game.Choices.AddChoice(1, "No");
                var enumerator = game.Choices.ShowChoices(false, "Skip Audio", 0);
                object choiceResult = null;
                // Steps the choice coroutine by hand, yielding one frame per step, and keeps the
                // last value it yielded as the answer.
                while (enumerator.MoveNext())
                {
                    choiceResult = enumerator.Current;
                    yield return null;
                }

                // Only an int 1 ("No") resumes playback; any other result, including none, leaves
                // the loop and ends the audio.
                if (choiceResult is int && ((int)choiceResult) == 1)
                {
                    audio.Resume();
                    Container.Visible = true;
                }
                else
                {
                    break;
                }
            }

            audio.Update();
            yield return null;
        }

        audio.Destroy();

        Container.Visible = false;
        alreadyPlaying = false;
    }

    private void Initialize(GameManager game)
    {
        this.game = game;
    }

    [UsedImplicitly]
    private void Start()
    {
        GuiRegion region = Container.CreateRegion();
        region.name = "Region";
        region.RelativeBounds = Rect.MinMaxRect(0, 0, 1, 1);
        region.Z = 0;
        region.TouchTap += () => skip = true;

        audioIcon = Container.CreateSprite(false, MonoSingleton<Global>.Instance.GuiSpriteSheet, "SoundIndication");
        audioIcon.Bounds = BoundsHelper.Fit(BoundsHelper.Padding(audioIcon.RelativeToAbsolute(Rect.MinMaxRect(0.9f, 0.12f, 1f, 0.22f)), 10), audioIcon.OriginalSize);
        baseY = audioIcon.Y;

        Container.Visible = false;
    }

    private void Update()
    {
        if (Container.Visible)
        {
            // Bobs the icon 5 units above and below its Start position, at 10 radians per second
            // (about 1.6 cycles a second).
            audioIcon.Y = baseY + Mathf.Sin(Time.time*10)*5;
        }
    }
}
