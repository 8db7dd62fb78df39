/*
 * A sprite-animated room entity with a model name and three 3D flags; Create adds it to a room and
 * sets its Room back-reference.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using ProtoBuf;

namespace Obrerix.Model
{
    [ProtoContract]
    public class DoodadModel : AnimationRoomEntityModel
    {
        public DoodadModel()
        {
            Id = "doodad";
            Model = string.Empty;
            Doodad3D = false;
            Avatar3D = false;
            Closeup3D = false;
        }

        [ProtoMember(1)]
        [XmlAttribute]
        [DefaultValue("")]
        public string Model { get; set; }

        [ProtoMember(2)]
        [XmlAttribute]
        [DefaultValue(false)]
        public bool Doodad3D { get; set; }

        [ProtoMember(3)]
        [XmlAttribute]
        [DefaultValue(false)]
        public bool Avatar3D { get; set; }

        [ProtoMember(4)]
        [XmlAttribute]
        [DefaultValue(false)]
        public bool Closeup3D { get; set; }

        public static DoodadModel Create(RoomModel room)
        {
            var entity = new DoodadModel();
            room.RoomEntities.Add(entity);
            entity.Initialize(room);
            return entity;
        }
    }
}
