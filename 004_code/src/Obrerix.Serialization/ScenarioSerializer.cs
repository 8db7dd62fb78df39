/*
 * Converts scenarios to and from protobuf bytes and XML text, then links each loaded item back to
 * its scenario through Initialize. Rooms are not part of scenario data; they load separately
 * through RoomSerializer with this scenario.
 */
using System.Xml.Serialization;
using Obrerix.Model;

namespace Obrerix.Serialization
{
    public static class ScenarioSerializer
    {
        private static XmlSerializer xmlSerializer;

        /// <summary>
        /// Created on first use, cached in the static field and shared by every call that passes no
        /// custom serializer.
        /// </summary>
        private static XmlSerializer XmlSerializer
        {
            get
            {
                if (xmlSerializer == null)
                {
                    xmlSerializer = new XmlSerializer(typeof (ScenarioModel));
                }
                return xmlSerializer;
            }
        }

        public static ScenarioModel FromBinary(byte[] data, DeserializeFunc<ScenarioModel> deserialize)
        {
            var scenario = SerializationHelper.DeserializeBinary(data, deserialize);
            if (scenario != null)
            {
                scenario.Initialize();
            }
            return scenario;
        }

        /// <summary>
        /// A null result is returned without initialization; only items get a back-link, since
        /// challenges hold none.
        /// </summary>
        public static ScenarioModel FromXml(string xml, XmlSerializer customSerializer = null)
        {
            var scenario = SerializationHelper.DeserializeXml<ScenarioModel>(customSerializer ?? XmlSerializer, xml);
            if (scenario != null)
            {
                scenario.Initialize();
            }
            return scenario;
        }

        public static byte[] ToBinary(ScenarioModel scenario)
        {
            return SerializationHelper.SerializeBinary(scenario);
        }

        public static string ToXml(ScenarioModel scenario, XmlSerializer customSerializer = null)
        {
            return SerializationHelper.SerializeXml(scenario, customSerializer ?? XmlSerializer);
        }
    }
}
