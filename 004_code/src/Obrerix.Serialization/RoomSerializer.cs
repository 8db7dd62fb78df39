/*
 * Converts rooms to and from protobuf bytes and XML text through SerializationHelper, and after
 * each load calls Initialize so the room and its entities get back the scenario and room links
 * that neither format stores.
 */
using System.Xml.Serialization;
using Obrerix.Model;

namespace Obrerix.Serialization
{
    public static class RoomSerializer
    {
        private static XmlSerializer xmlSerializer;

        /// <summary>
        /// Built on first use and reused; a caller-supplied serializer bypasses it.
        /// </summary>
        private static XmlSerializer XmlSerializer
        {
            get
            {
                if (xmlSerializer == null)
                {
                    xmlSerializer = new XmlSerializer(typeof (RoomModel));
                }
                return xmlSerializer;
            }
        }

        /// <summary>
        /// The caller supplies the binary reader; a null result is returned as is, without
        /// initialization.
        /// </summary>
        public static RoomModel FromBinary(ScenarioModel scenario, byte[] data, DeserializeFunc<RoomModel> deserialize)
        {
            var room = SerializationHelper.DeserializeBinary(data, deserialize);
            if (room != null)
            {
                room.Initialize(scenario);
            }
            return room;
        }

        public static RoomModel FromXml(ScenarioModel scenario, string xml, XmlSerializer customSerializer = null)
        {
            var room = SerializationHelper.DeserializeXml<RoomModel>(customSerializer ?? XmlSerializer, xml);
            if (room != null)
            {
                room.Initialize(scenario);
            }
            return room;
        }

        public static byte[] ToBinary(RoomModel room)
        {
            return SerializationHelper.SerializeBinary(room);
        }

        public static string ToXml(RoomModel room, XmlSerializer customSerializer = null)
        {
            // Output is indented and declares no xsi or xsd namespaces.
            return SerializationHelper.SerializeXml(room, customSerializer ?? XmlSerializer);
        }
    }
}
