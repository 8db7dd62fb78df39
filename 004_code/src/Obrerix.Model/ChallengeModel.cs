/*
 * A scenario challenge carrying string tags and a weight; Create appends it to the scenario's
 * Challenges list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using ProtoBuf;

namespace Obrerix.Model
{
    [ProtoContract]
    public class ChallengeModel : EntityModel
    {
        public ChallengeModel()
        {
            Id = "challenge";
            Weight = 1f;
            Tags = new List<string>();
        }

        [ProtoMember(1)]
        [XmlElement("Tag")]
        public List<string> Tags { get; set; }

        [ProtoMember(2)]
        [XmlAttribute]
        [DefaultValue(1f)]
        public float Weight { get; set; }

        public static ChallengeModel Create(ScenarioModel scenario)
        {
            var entity = new ChallengeModel();
            // No back-reference is set, unlike items and room entities.
            scenario.Challenges.Add(entity);
            return entity;
        }
    }
}
