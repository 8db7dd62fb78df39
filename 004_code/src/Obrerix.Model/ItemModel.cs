/*
 * A scenario item with a description and an image name, linked back to its owning scenario.
 */
using System.Xml.Serialization;
using ProtoBuf;

namespace Obrerix.Model
{
    [ProtoContract]
    public class ItemModel : EntityModel
    {
        public ItemModel()
        {
            Id = "item";
            Image = string.Empty;
            Description = string.Empty;
            Scenario = null;
        }

        [ProtoMember(1)]
        [XmlElement]
        public string Description { get; set; }

        [ProtoMember(2)]
        [XmlAttribute]
        public string Image { get; set; }

        /// <summary>
        /// Not serialized; after loading it stays null until ScenarioModel.Initialize walks Items,
        /// which both scenario serializer load methods call.
        /// </summary>
        [XmlIgnore]
        public ScenarioModel Scenario { get; set; }

        public static ItemModel Create(ScenarioModel scenario)
        {
            var entity = new ItemModel();
            scenario.Items.Add(entity);
            entity.Initialize(scenario);
            return entity;
        }

        internal void Initialize(ScenarioModel scenario)
        {
            Scenario = scenario;
        }
    }
}
