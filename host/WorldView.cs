using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Host
{
    /// <summary>
    ///     The play area of a minigame made of world objects seen by the main camera (the box, the
    ///     stand, the people, the floating scores): those with a 2D collider or a text mesh.
    ///     Rectangles are screen pixels, y from the top, as <see cref="Player.Dump" /> prints them.
    /// </summary>
    public static class WorldView
    {
        /// <summary>
        ///     "world camera X,Y", then the objects one a line: name, screen rectangle and a text
        ///     mesh's text. Empty when there are none.
        /// </summary>
        public static string Dump()
        {
            var objects = Objects().ToList();
            if (objects.Count == 0)
            {
                return string.Empty;
            }

            var camera = Camera.main;
            var text = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "world camera {0:0.##},{1:0.##}\n", camera.transform.position.x, camera.transform.position.y));
            foreach (var item in objects)
            {
                var rect = ScreenRect(camera, item);
                var mesh = item.GetComponent<TextMesh>();
                text.AppendFormat(CultureInfo.InvariantCulture, "  {0} {1:0},{2:0} {3:0}x{4:0}{5}\n", item.name, rect.x, rect.y, rect.width, rect.height,
                    mesh != null ? " text " + Player.Quoted(mesh.text) : string.Empty);
            }

            return text.ToString();
        }

        /// <summary>The screen rectangle of the first such object with that name, if there is one.</summary>
        public static Rect? Find(string name)
        {
            var item = Objects().FirstOrDefault(o => o.name == name);
            return item != null ? ScreenRect(Camera.main, item) : (Rect?)null;
        }

        // The collider's box (unrotated, as the people and the box stay) or the text's anchor point.
        private static Rect ScreenRect(Camera camera, GameObject item)
        {
            var box = item.GetComponent<BoxCollider2D>();
            var circle = item.GetComponent<CircleCollider2D>();
            var size = box != null ? box.size : circle != null ? Vector2.one * circle.radius * 2 : Vector2.zero;
            for (var t = item.transform; t != null; t = t.parent)
            {
                size = new Vector2(Mathf.Abs(size.x * t.localScale.x), Mathf.Abs(size.y * t.localScale.y));
            }

            var centre = item.transform.position;
            return Player.OnScreen(camera, new Rect(centre.x - size.x / 2, centre.y - size.y / 2, size.x, size.y));
        }

        // The live, active objects that have a 2D collider or a text mesh, when a main camera sees them.
        private static IEnumerable<GameObject> Objects()
        {
            return Camera.main == null ? Enumerable.Empty<GameObject>() : Engine.RootObjects.SelectMany(root => root.GetComponentsInChildren<Transform>())
                .Select(t => t.gameObject).Where(o => o.GetComponent<Collider2D>() != null || o.GetComponent<TextMesh>() != null);
        }
    }
}
