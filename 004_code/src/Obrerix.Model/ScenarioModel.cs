/*
 * The root of a scenario: items, challenges, the starting room identifier and a format version.
 * Initialize links each item back to this scenario; the serializers call it after loading because
 * that link is not stored.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ProtoBuf;

namespace Obrerix.Model
{
    [ProtoContract]
    public class ScenarioModel : EntityModel
    {
        public const int CurrentVersion = 100;

        public ScenarioModel()
        {
            Id = "scenario";
            File = string.Empty;
            Items = new List<ItemModel>();
            Challenges = new List<ChallengeModel>();
            StartingRoom = string.Empty;
            Version = CurrentVersion;
        }

        [ProtoMember(4)]
        [XmlElement("Challenge")]
        public List<ChallengeModel> Challenges { get; set; }

        /// <summary>
        /// File has neither a ProtoMember nor XML output, so it exists only at runtime.
        /// </summary>
        [XmlIgnore]
        public string File { get; set; }

        [ProtoMember(1)]
        [XmlElement("Item")]
        public List<ItemModel> Items { get; set; }

        [ProtoMember(2)]
        [XmlAttribute]
        public string StartingRoom { get; set; }

        [ProtoMember(3)]
        [XmlAttribute]
        public int Version { get; set; }

        public static ScenarioModel Create()
        {
            var entity = new ScenarioModel();
            // Items is still empty here, so Initialize has no effect until items are loaded or
            // added.
            entity.Initialize();
            return entity;
        }

        internal void Initialize()
        {
            foreach (var item in Items)
            {
                item.Initialize(this);
            }
        }
    }
}
