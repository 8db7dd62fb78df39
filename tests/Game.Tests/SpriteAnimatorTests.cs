/*
 * Tests SpriteAnimator: the frame order for each animation type, frame durations, pausing, the
 * FrameChanged callback, and Stop. Play starts an animation whose frames have the given durations.
 * Step advances one second per update and records Current after each.
 */
using System.Collections.Generic;
using SpriteAnimations;
using Xunit;

namespace Game.Tests
{
    public class SpriteAnimatorTests
    {
        private static SpriteAnimator Play(SpriteAnimationType type, params int[] durations)
        {
            var animation = new SpriteAnimation { AnimationType = type };
            foreach (var duration in durations)
            {
                animation.CreateFrame("frame", duration);
            }
            var animator = new SpriteAnimator();
            animator.Play(animation);
            return animator;
        }

        // One whole second per update, so each update is at least one cycle at any framerate.
        private static List<int> Step(SpriteAnimator animator, int updates)
        {
            var frames = new List<int>();
            for (var i = 0; i < updates; i++)
            {
                animator.Update(1f);
                frames.Add(animator.Current);
            }
            return frames;
        }

        [Theory]
        [InlineData(SpriteAnimationType.Loop, new[] { 1, 2, 0, 1, 2 })]
        [InlineData(SpriteAnimationType.Reverse, new[] { 2, 1, 0, 2, 1 })]
        [InlineData(SpriteAnimationType.PingPong, new[] { 1, 2, 1, 0, 1 })]
        [InlineData(SpriteAnimationType.Once, new[] { 1, 2, 2, 2, 2 })]
        public void FramesStepByAnimationType(SpriteAnimationType type, int[] expected)
        {
            // With three frames from frame 0, Loop wraps from 2 to 0, Reverse wraps from 0 to 2,
            // PingPong turns at the ends, and Once stays on the last frame and stops playing.
            var animator = Play(type, 1, 1, 1);

            Assert.Equal(expected, Step(animator, expected.Length));
            Assert.Equal(type != SpriteAnimationType.Once, animator.IsPlaying);
        }

        [Fact]
        public void FramesHoldForTheirDurationAndPauseHoldsThem()
        {
            var animator = Play(SpriteAnimationType.Loop, 1, 2);
            var changes = 0;
            animator.FrameChanged = () => changes++;

            // Frame 0 lasts one update and frame 1 two updates, giving 1, 1, 0 and two changes.
            Assert.Equal(new[] { 1, 1, 0 }, Step(animator, 3));
            Assert.Equal(2, changes);
            animator.IsPaused = true;
            Assert.Equal(new[] { 0, 0 }, Step(animator, 2));
        }

        [Fact]
        public void TalkReturnsToFrameZeroOnStop()
        {
            var animator = Play(SpriteAnimationType.Talk, 1, 1, 1, 1);
            // Talk's frame order isn't assumed; the loop only waits until it leaves frame 0.
            while (animator.Current == 0)
            {
                Step(animator, 1);
            }

            animator.Stop();

            Assert.Equal(0, animator.Current);
            Assert.False(animator.IsPlaying);

            var loop = Play(SpriteAnimationType.Loop, 1, 1);
            Step(loop, 1);
            loop.Stop();
            // Unlike Talk, a stopped Loop stays on its current frame.
            Assert.Equal(1, loop.Current);
        }
    }
}
