using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Host
{
    /// <summary>
    ///     The room of the gameplay scene as the player sees it: its entities are not GUI objects
    ///     but quads under the game camera. Rectangles are screen pixels, y from the top, as
    ///     <see cref="Player.Dump" /> prints them.
    /// </summary>
    public static class RoomView
    {
        /// <summary>
        ///     The room's id, then its entities on show, front first: id, screen rectangle, kind,
        ///     animation or text, and "(no tap)" when taps don't reach it. Empty when no room is on show.
        /// </summary>
        public static string Dump()
        {
            var room = CurrentRoom();
            if (room == null)
            {
                return string.Empty;
            }

            var camera = room.GameManager.Camera;
            var text = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "room {0} camera {1:0},{2:0}\n", room.Data.Id, camera.GetX(), camera.GetY()));
            foreach (var entity in room.Data.RoomEntities.Select(e => room.GetRoomEntity(e.Id)).Where(e => e != null && (e.Visible || e is RegionEntity)))
            {
                var rect = ScreenRect(entity);
                text.AppendFormat(CultureInfo.InvariantCulture, "  {0} {1:0},{2:0} {3:0}x{4:0} {5}{6}\n", entity.Id, rect.x, rect.y, rect.width, rect.height,
                    Describe(entity), entity.Interactive ? string.Empty : " (no tap)");
            }

            return text.ToString().TrimEnd();
        }

        /// <summary>The screen rectangle of the room entity with that id, if it is on show.</summary>
        public static Rect? Find(string id)
        {
            var room = CurrentRoom();
            var entity = room != null ? room.GetRoomEntity(id) : null;
            return entity != null && (entity.Visible || entity is RegionEntity) ? ScreenRect(entity) : (Rect?)null;
        }

        public static Rect ScreenRect(RoomEntity entity)
        {
            var camera = entity.Room.GameManager.Camera;
            var scale = 1 / camera.UnitsPerPixel;
            var bounds = entity.Bounds;
            return new Rect((bounds.x - camera.GetX()) * scale, (bounds.y - camera.GetY()) * scale, bounds.width * scale, bounds.height * scale);
        }

        private static Room CurrentRoom()
        {
            var game = (GameManager)Object.FindObjectOfType(typeof(GameManager));
            return game != null ? game.Room : null;
        }

        private static string Describe(RoomEntity entity)
        {
            var text = entity as TextEntity;
            if (text != null)
            {
                return "text " + Player.Quoted(text.Text);
            }

            var sprite = entity.GetComponent<AnimatedSprite>();
            if (sprite != null && sprite.GetCurrentAnimation() != null)
            {
                return (entity is ButtonEntity ? "button" : "doodad") + " anim " + sprite.GetCurrentAnimation().Id;
            }

            return "region";
        }
    }
}
