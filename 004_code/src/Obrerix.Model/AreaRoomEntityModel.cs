/*
 * Base for room entities that cover a rectangular area, adding integer Width and Height; the
 * include attributes let the Text and Region subtypes round-trip through XML and protobuf.
 */
using System.Xml.Serialization;
using ProtoBuf;

namespace Obrerix.Model
{
    [ProtoContract]
    [XmlInclude(typeof(TextModel))]
    [XmlInclude(typeof(RegionModel))]
    [ProtoInclude(4, typeof(TextModel))]
    [ProtoInclude(3, typeof(RegionModel))]
    public abstract class AreaRoomEntityModel : RoomEntityModel
    {
        protected AreaRoomEntityModel()
        {
        }

        [ProtoMember(1)]
        [XmlAttribute]
        public int Height { get; set; }

        [ProtoMember(2)]
        [XmlAttribute]
        public int Width { get; set; }
    }
}
