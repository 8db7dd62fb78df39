using System;

namespace SpriteAnimations
{
    /// <summary>
    /// Handles setting up and managing a single animation.
    /// </summary>
    public class SpriteAnimator
    {
        /// <summary>
        /// counter counts ticks spent on the current frame; timer accumulates seconds toward the
        /// next tick.
        /// </summary>
        private int counter;
        private int current;
        /// <summary>
        /// Shared by all animators, so they all draw from one random sequence.
        /// </summary>
        private static readonly Random Random = new Random();
        private int pingPongDirection = 1;
        private float timer;

        /// <summary>
        /// The currently active animation.
        /// </summary>
        public SpriteAnimation Animation { get; private set; }

        /// <summary>
        /// The number of frames in the current animation.
        /// </summary>
        public int Count
        {
            get
            {
                return (Animation != null) ? Animation.Frames.Count : 0; 
            }
        }

        /// <summary>
        /// The current frame of the active animation.
        /// </summary>
        public int Current
        {
            get
            {
                // Also -1 when no animation is set, so callers must check before indexing Frames.
                if (Animation == null || Animation.Frames.Count == 0)
                {
                    return -1;
                }
                return current;
            }
            set
            {
                // Out-of-range values are ignored without raising FrameChanged. An in-range value
                // fires the callback even if the frame is unchanged.
                if (value >= 0 && value < Count)
                {
                    current = value;
                    OnFrameChanged();
                }
            }
        }

        /// <summary>
        /// The callback raised when an animation frame changes.
        /// </summary>
        public FrameAnimatorCallback FrameChanged;

        /// <summary>
        /// Indicates whether the animation should currently be paused.
        /// </summary>
        public bool IsPaused { get; set; }

        /// <summary>
        /// Indicates whether an animation is currently playing.
        /// </summary>
        public bool IsPlaying { get; private set; }

        /// <summary>
        /// Starts playing the current animation from the beginning.
        /// </summary>
        public void Play()
        {
            timer = 0f;
            counter = 0;
            IsPlaying = true;
            // With no frames the setter ignores 0, so no FrameChanged is raised and Update returns
            // early.
            Current = 0;
        }

        /// <summary>
        /// Starts playing the specified animation.
        /// </summary>
        /// <param name="animation">An animation to play.</param>
        public void Play(SpriteAnimation animation)
        {
            Animation = animation;
            Play();
        }

        /// <summary>
        /// Stops the current animation from playing.
        /// </summary>
        public void Stop()
        {
            // Talk animations go back to their first frame when stopped. Every other type stays on
            // its current frame.
            if (Animation != null && Animation.AnimationType == SpriteAnimationType.Talk)
            {
                Current = 0;
            }
            IsPlaying = false;
        }

        /// <summary>
        /// Updates the animator.
        /// </summary>
        /// <param name="elapsed">The elapsed time since the last update.</param>
        public void Update(float elapsed)
        {
            if (Animation == null || IsPaused || !IsPlaying || Animation.Frames.Count == 0)
            {
                return;
            }

            timer += elapsed;

            // At Framerate 12, a tick comes after about 0.083 s of accumulated time. The reset
            // below discards any excess, so at most one tick happens per Update. A Framerate of 0
            // makes the threshold infinite, so the frame never advances.
            if (timer < 1f/Animation.Framerate)
            {
                return;
            }

            // reset the timer
            timer = 0f;

            // update the counter
            counter++;
            // With Framerate 12 and Duration 3, the frame is shown for 3 ticks, about 0.25 s.
            if (counter < Animation.Frames[current].Duration)
            {
                return;
            }

            // reset the counter
            counter = 0;

            // advance the current frame
            AdvanceFrame();
        }

        // Advances the current animation frame.
        private void AdvanceFrame()
        {
            // Talk shares the random chooser. A value outside the listed types leaves the frame
            // unchanged.
            switch (Animation.AnimationType)
            {
                case SpriteAnimationType.Loop:
                    AdvanceFrameLoop();
                    break;
                case SpriteAnimationType.Reverse:
                    AdvanceFrameReverse();
                    break;
                case SpriteAnimationType.PingPong:
                    AdvanceFramePingPong();
                    break;
                case SpriteAnimationType.Once:
                    AdvanceFrameOnce();
                    break;
                case SpriteAnimationType.Random:
                case SpriteAnimationType.Talk:
                    AdvanceFrameRandom();
                    break;
                case SpriteAnimationType.RandomNoRepeat:
                    AdvanceFrameRandomNoRepeat();
                    break;
            }
        }

        // Advances the frame of the animation linearly. Loops back to zero when the end of the animation is reached.
        private void AdvanceFrameLoop()
        {
            // With 4 frames, moving on from index 3 wraps to 0.
            int newCurrent = Current + 1;

            if (newCurrent >= Count)
            {
                newCurrent = 0;
            }

            Current = newCurrent;
        }

        // Advances the frame of the animation linearly. The animation is stopped when the end of the animation is reached.
        private void AdvanceFrameOnce()
        {
            // On the last frame it stops playing and stays there, without raising FrameChanged.
            if (Current < Count - 1)
            {
                Current += 1;
            }
            else
            {
                IsPlaying = false;
            }
        }

        // Advances the frame of the animation linearly, reversing direction when the end or the beginning of the animation is reached.
        private void AdvanceFramePingPong()
        {
            // With 4 frames the order is 0,1,2,3,2,1,0,1..., so each end frame is shown once per
            // pass.
            int newCurrent = Current + pingPongDirection;

            if (newCurrent < 0)
            {
                newCurrent = 1;
                pingPongDirection *= -1;
            }
            else if (newCurrent > Count - 1)
            {
                newCurrent = Count - 2;
                pingPongDirection *= -1;
            }

            Current = newCurrent;
        }

        // Chooses a random frame of the animation.
        private void AdvanceFrameRandom()
        {
            // May pick the current frame again. The upper bound of Next is exclusive, so the
            // result is 0 to Count-1.
            Current = Random.Next(0, Count);
        }

        // Chooses a random frame of the animation that is different from the previous frame.
        private void AdvanceFrameRandomNoRepeat()
        {
            // Count is at least 1 here because Update returns on empty frames. A single frame has
            // no other value to pick, so the loop below could never end.
            if (Count <= 1)
            {
                Current = 0;
                return;
            }

            int newCurrent;
            do
            {
                newCurrent = Random.Next(0, Count);
            }
            while (newCurrent == Current);

            Current = newCurrent;
        }

        // Advances the frame of the animation that loops around to the end when the beginning of the animation is reached.
        private void AdvanceFrameReverse()
        {
            // From index 0 this wraps to the last frame, Count - 1.
            int newCurrent = Current - 1;

            if (newCurrent < 0)
            {
                newCurrent = Count - 1;
            }

            Current = newCurrent;
        }

        // Raises the FrameChanged callback.
        private void OnFrameChanged()
        {
            if (FrameChanged != null)
            {
                FrameChanged();
            }
        }
    }

    /// <summary>
    /// Represents the callback for the frame animator.
    /// </summary>
    public delegate void FrameAnimatorCallback();
}
