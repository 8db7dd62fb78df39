/*
 * Base for room entities shown through sprite animations: it holds their animation list and a
 * scale, both persisted by the XML and protobuf serializers.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ProtoBuf;
using SpriteAnimations;

namespace Obrerix.Model
{
    [ProtoContract]
    [XmlInclude(typeof(DoodadModel))]
    [XmlInclude(typeof(ButtonModel))]
    [ProtoInclude(3, typeof(DoodadModel))]
    [ProtoInclude(4, typeof(ButtonModel))]
    public abstract class AnimationRoomEntityModel : RoomEntityModel
    {
        protected AnimationRoomEntityModel()
        {
            Animations = new List<SpriteAnimation>();
            Scale = 1f;
        }

        [ProtoMember(1)]
        [XmlElement("Animation")]
        public List<SpriteAnimation> Animations { get; set; }

        [ProtoMember(2)]
        [XmlAttribute]
        public float Scale { get; set; }
    }
}
