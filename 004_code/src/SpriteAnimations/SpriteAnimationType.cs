using ProtoBuf;

namespace SpriteAnimations
{
    /// <summary>
    /// Specifies how the frames of an animation are advanced.
    /// </summary>
    [ProtoContract]
    public enum SpriteAnimationType
    {
        /// <summary>
        /// Frames are played in order and loop back to the first frame.
        /// </summary>
        [ProtoEnum]
        Loop = 0,

        /// <summary>
        /// Frames are played in reverse order and loop back to the last frame.
        /// </summary>
        [ProtoEnum]
        Reverse = 1,

        /// <summary>
        /// Frames are played forwards and backwards alternately.
        /// </summary>
        [ProtoEnum]
        PingPong = 2,

        /// <summary>
        /// Frames are played in order once.
        /// </summary>
        [ProtoEnum]
        Once = 3,

        /// <summary>
        /// A random frame is chosen each time.
        /// </summary>
        [ProtoEnum]
        Random = 4,

        /// <summary>
        /// A random frame different from the previous one is chosen each time.
        /// </summary>
        [ProtoEnum]
        RandomNoRepeat = 5,

        /// <summary>
        /// A random frame is chosen each time; stopping returns to the first frame.
        /// </summary>
        [ProtoEnum]
        Talk = 6,

        /// <summary>
        /// Frames are played in order once: the name the game's doodads use for <see cref="Once"/>.
        /// </summary>
        TimeLine = Once
    }
}
