/*
 * Base for everything placed in a room: position, visibility, interactivity, dragging, parallax
 * and thickness, plus a Room back-reference that is restored after loading rather than serialized.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using ProtoBuf;

namespace Obrerix.Model
{
    [XmlInclude(typeof(AreaRoomEntityModel))]
    [ProtoContract]
    [XmlInclude(typeof(AnimationRoomEntityModel))]
    [ProtoInclude(5, typeof(AnimationRoomEntityModel))]
    [ProtoInclude(6, typeof(AreaRoomEntityModel))]
    public abstract class RoomEntityModel : EntityModel
    {
        protected RoomEntityModel()
        {
            Interactive = true;
            Visible = true;
            X = 0;
            Y = 0;
            Parallax = 1f;
            Draggable = false;
            Thickness = 1f;
        }

        [ProtoMember(8)]
        [XmlAttribute]
        [DefaultValue(false)]
        public bool Draggable { get; set; }

        [ProtoMember(1)]
        [XmlAttribute]
        [DefaultValue(true)]
        public bool Interactive { get; set; }

        [ProtoMember(7)]
        [XmlAttribute]
        [DefaultValue(1f)]
        public float Parallax { get; set; }

        [ProtoMember(9)]
        [XmlAttribute]
        [DefaultValue(1f)]
        public float Thickness { get; set; }

        [XmlIgnore]
        public RoomModel Room { get; set; }

        [ProtoMember(2)]
        [XmlAttribute]
        [DefaultValue(true)]
        public bool Visible { get; set; }

        /// <summary>
        /// X and Y carry no DefaultValue, so XML always writes them, even at 0.
        /// </summary>
        [ProtoMember(3)]
        [XmlAttribute]
        public int X { get; set; }

        [ProtoMember(4)]
        [XmlAttribute]
        public int Y { get; set; }

        /// <summary>
        /// Called by each Create method right after the add, and by RoomModel.Initialize for every
        /// entity of a loaded room.
        /// </summary>
        internal void Initialize(RoomModel room)
        {
            Room = room;
        }
    }
}
