/*
 * A room entity that marks a plain rectangle, 1 by 1 by default; Create adds it to a room and
 * links it back.
 */
using System.Xml.Serialization;
using ProtoBuf;

namespace Obrerix.Model
{
    [ProtoContract]
    public class RegionModel : AreaRoomEntityModel
    {
        public RegionModel()
        {
            Id = "region";
            Width = 1;
            Height = 1;
        }

        public static RegionModel Create(RoomModel room)
        {
            var entity = new RegionModel();
            room.RoomEntities.Add(entity);
            entity.Initialize(room);
            return entity;
        }
    }
}
