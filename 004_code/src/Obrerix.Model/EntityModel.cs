/*
 * Root of the model: scenarios, rooms, room entities, items and challenges all share an Id, a
 * display Name and a Localizable flag, and both serializers need the include lists here to
 * recognize the concrete types.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using ProtoBuf;

namespace Obrerix.Model
{
    [XmlInclude(typeof(ChallengeModel))]
    [XmlInclude(typeof(RoomEntityModel))]
    [XmlInclude(typeof(ItemModel))]
    [XmlInclude(typeof(RoomModel))]
    [XmlInclude(typeof(ScenarioModel))]
    [ProtoContract]
    [ProtoInclude(5, typeof(RoomEntityModel))]
    [ProtoInclude(7, typeof(ChallengeModel))]
    [ProtoInclude(3, typeof(ScenarioModel))]
    [ProtoInclude(4, typeof(RoomModel))]
    [ProtoInclude(6, typeof(ItemModel))]
    public abstract class EntityModel
    {
        public EntityModel()
        {
            Id = "entity";
            Name = string.Empty;
            Extension = null;
            Localizable = true;
        }

        /// <summary>
        /// Never serialized: it has XmlIgnore and no ProtoMember, so it is lost on any round trip.
        /// </summary>
        [XmlIgnore]
        public object Extension { get; set; }

        [ProtoMember(1)]
        [XmlAttribute]
        public string Id { get; set; }

        [ProtoMember(2)]
        [XmlAttribute]
        public string Name { get; set; }

        [ProtoMember(8)]
        [XmlAttribute]
        [DefaultValue(true)]
        public bool Localizable { get; set; }

        public string NameOrId
        {
            get
            {
                if (string.IsNullOrEmpty(Name))
                {
                    return Id;
                }
                return Name;
            }
        }

        public override string ToString()
        {
            // Example: Name "Door" with Id "d1" gives "Door (d1)"; an empty or null Name gives
            // just "d1".
            if (string.IsNullOrEmpty(Name))
            {
                return Id;
            }
            return Name + " (" + Id + ")";
        }
    }
}
