/*
 * A sprite-animated room entity with an off and an on animation, addressed by their position in
 * the list.
 */
using ProtoBuf;
using SpriteAnimations;

namespace Obrerix.Model
{
    [ProtoContract]
    public class ButtonModel : AnimationRoomEntityModel
    {
        public ButtonModel()
        {
            Id = "button";
        }

        /// <summary>
        /// Throws if Animations has fewer than two entries; Create fills index 0 with "Off" and
        /// index 1 with "On", in that order.
        /// </summary>
        public SpriteAnimation AnimationOff { get { return Animations[0]; } }
        public SpriteAnimation AnimationOn { get { return Animations[1]; } }

        public static ButtonModel Create(RoomModel room)
        {
            var entity = new ButtonModel();
            entity.Animations.Add(new SpriteAnimation { Id = "Off" });
            entity.Animations.Add(new SpriteAnimation { Id = "On" });
            room.RoomEntities.Add(entity);
            entity.Initialize(room);
            return entity;
        }
    }
}
