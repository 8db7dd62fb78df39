/*
 * A room: background image name, entity list, scroll flag and version. Create and Initialize
 * rebuild the scenario and per-entity back-references that serialization drops, and RoomSerializer
 * calls Initialize after every load.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using ProtoBuf;

namespace Obrerix.Model
{
    [ProtoContract]
    public class RoomModel : EntityModel
    {
        public RoomModel()
        {
            Id = "room";
            Image = string.Empty;
            RoomEntities = new List<RoomEntityModel>();
            Scenario = null;
            // New rooms take ScenarioModel.CurrentVersion; a loaded room keeps its stored value,
            // or this one if the XML omits the attribute.
            Version = ScenarioModel.CurrentVersion;
            Scrollable = true;
        }

        [ProtoMember(1)]
        [XmlAttribute]
        public string Image { get; set; }

        [ProtoMember(2)]
        [XmlElement("Region", typeof(RegionModel))]
        [XmlElement("Text", typeof(TextModel))]
        [XmlElement("Button", typeof(ButtonModel))]
        [XmlElement("Doodad", typeof(DoodadModel))]
        public List<RoomEntityModel> RoomEntities { get; set; }

        [XmlIgnore]
        public ScenarioModel Scenario { get; set; }

        [ProtoMember(4)]
        [XmlAttribute]
        [DefaultValue(true)]
        public bool Scrollable { get; set; }

        [ProtoMember(3)]
        [XmlAttribute]
        public int Version { get; set; }

        /// <summary>
        /// The scenario keeps no room list, so only the back-reference is set.
        /// </summary>
        public static RoomModel Create(ScenarioModel scenario)
        {
            var entity = new RoomModel();
            entity.Initialize(scenario);
            return entity;
        }

        internal void Initialize(ScenarioModel scenario)
        {
            Scenario = scenario;
            foreach (var entity in RoomEntities)
            {
                entity.Initialize(this);
            }
        }
    }
}
