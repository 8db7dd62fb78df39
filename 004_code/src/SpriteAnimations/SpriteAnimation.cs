using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using ProtoBuf;

namespace SpriteAnimations
{
    /// <summary>
    /// Serialized inside AnimationRoomEntityModel.Animations in both formats, so the ProtoMember
    /// numbers here describe stored data.
    /// </summary>
    [ProtoContract]
    public class SpriteAnimation
    {
        public SpriteAnimation()
        {
            AnimationType = SpriteAnimationType.Loop;
            Tag = null;
            // Framerate has no DefaultValue, so XML always writes it. The animator takes one tick
            // every 1/Framerate seconds.
            Framerate = 12;
            Frames = new List<SpriteAnimationFrame>();
            Id = "animation";
        }

        /// <summary>
        /// Specifies the type of animation.
        /// </summary>
        [ProtoMember(1)]
        [XmlAttribute]
        [DefaultValue(SpriteAnimationType.Loop)]
        public SpriteAnimationType AnimationType { get; set; }

        /// <summary>
        /// The speed of the animation in frames per second.
        /// </summary>
        [ProtoMember(2)]
        [XmlAttribute]
        public int Framerate { get; set; }

        /// <summary>
        /// The frames of the animation.
        /// </summary>
        [ProtoMember(3)]
        [XmlElement("Frame")]
        public List<SpriteAnimationFrame> Frames { get; set; }

        /// <summary>
        /// The identifier of the animation.
        /// </summary>
        [ProtoMember(4)]
        [XmlAttribute]
        public string Id { get; set; }

        /// <summary>
        /// Any object associated with this animation.
        /// </summary>
        [XmlIgnore]
        public object Tag { get; set; }

        /// <summary>
        /// Appends the frame and returns it. The defaults give an empty image shown for one tick.
        /// </summary>
        public SpriteAnimationFrame CreateFrame(string image = "", int duration = 1)
        {
            var frame = new SpriteAnimationFrame { Image = image, Duration = duration };
            Frames.Add(frame);
            return frame;
        }

        public override string ToString()
        {
            return Id;
        }
    }
}
