using System.Xml.Serialization;
using ProtoBuf;

namespace SpriteAnimations
{
    /// <summary>
    /// Defines an animation frame.
    /// </summary>
    [ProtoContract]
    public class SpriteAnimationFrame
    {
        public SpriteAnimationFrame()
        {
            // The animator moves on after Duration ticks. Zero or negative values act like 1,
            // because the counter is already 1 when it is compared.
            Duration = 1;
            Image = string.Empty;
        }

        /// <summary>
        /// The number of cycles this frame is displayed.
        /// </summary>
        [ProtoMember(1)]
        [XmlAttribute]
        public int Duration { get; set; }

        /// <summary>
        /// The image associated with this frame.
        /// </summary>
        [ProtoMember(2)]
        [XmlAttribute]
        public string Image { get; set; }
    }
}
