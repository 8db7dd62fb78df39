using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Host
{
    /// <summary>
    ///     Plays the game through the engine stand-in's input as a player would, and tells what is
    ///     on screen. Points are screen pixels with y from the top, as <see cref="Dump" /> prints
    ///     them; the engine takes Unity's y from the bottom.
    /// </summary>
    public static class Player
    {
        // Time let run after each input so that its effects (fades, slides, snaps) show.
        public const float Settle = 0.5f;
        private const int DragFrames = 20;

        public static void Tap(float x, float y)
        {
            Engine.SetMouse(x, Flip(y), true);
            Engine.Step();
            Engine.SetMouse(x, Flip(y), false);
            Engine.Step();
            Engine.Run(Settle);
        }

        /// <summary>Taps the centre of the visible GUI object of that name; false if there is none.</summary>
        public static bool Tap(string name)
        {
            var target = Find(name);
            var entity = target == null ? RoomView.Find(name) ?? WorldView.Find(name) : null;
            if (target == null && entity == null)
            {
                return false;
            }

            var centre = Centre(target != null ? ScreenRect(target) : entity.Value);
            Tap(centre.x, centre.y);
            return true;
        }

        public static void Drag(float x1, float y1, float x2, float y2)
        {
            for (var i = 0; i <= DragFrames; i++)
            {
                float t = (float)i / DragFrames;
                Engine.SetMouse(Mathf.Lerp(x1, x2, t), Flip(Mathf.Lerp(y1, y2, t)), true);
                Engine.Step();
            }

            Engine.SetMouse(x2, Flip(y2), false);
            Engine.Step();
            Engine.Run(Settle);
        }

        public static void Key(KeyCode key)
        {
            Engine.PressKey(key);
            Engine.Step();
            Engine.Run(Settle);
        }

        public static void Type(string text)
        {
            Engine.TypeText(text);
            Engine.Step();
            Engine.Run(Settle);
        }

        /// <summary>
        ///     Runs one command line (see README, "Run"); false when the game asked to quit.
        /// </summary>
        public static bool Execute(string line, Action<string> print)
        {
            var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return !Engine.QuitRequested;
            }

            var rest = line.Trim().Substring(words[0].Length).Trim();
            float[] numbers = words.Skip(1).Select(Number).ToArray();
            switch (words[0])
            {
                case "tap":
                    if (numbers.Length == 2 && numbers.All(n => !float.IsNaN(n)))
                    {
                        Tap(numbers[0], numbers[1]);
                    }
                    else if (!Tap(rest))
                    {
                        print("no visible object named '" + rest + "'");
                    }
                    break;
                case "drag":
                    if (numbers.Length != 4 || numbers.Any(float.IsNaN))
                    {
                        print("usage: drag X1 Y1 X2 Y2");
                        break;
                    }
                    Drag(numbers[0], numbers[1], numbers[2], numbers[3]);
                    break;
                case "key":
                    KeyCode key;
                    if (!Enum.TryParse(rest, true, out key))
                    {
                        print("unknown key '" + rest + "'");
                        break;
                    }
                    Key(key);
                    break;
                case "type":
                    Type(rest);
                    break;
                case "wait":
                    if (numbers.Length != 1 || float.IsNaN(numbers[0]))
                    {
                        print("usage: wait SECONDS");
                        break;
                    }
                    Engine.Run(numbers[0]);
                    break;
                case "dump":
                    print(Dump());
                    break;
                case "quit":
                    return false;
                default:
                    print("unknown command '" + words[0] + "' (tap, drag, key, type, wait, dump, quit)");
                    break;
            }

            return !Engine.QuitRequested;
        }

        /// <summary>
        ///     The scene's name, then the visible GUI objects as a tree: name, screen rectangle
        ///     (x,y from the top left, width x height, in pixels), sprite name or label text,
        ///     and the alpha when the object is see-through.
        /// </summary>
        public static string Dump()
        {
            var text = new StringBuilder("scene " + Scenes.Current + "\n");
            foreach (var item in Engine.RootObjects.SelectMany(root => Visible(root.transform, "")))
            {
                var rect = ScreenRect(item.Item1);
                text.Append(' ', 2 * (item.Item2.Count(c => c == '/') - 1)).AppendFormat(CultureInfo.InvariantCulture,
                    "{0} {1},{2} {3}x{4}{5}\n", item.Item1.name, Mathf.RoundToInt(rect.x), Mathf.RoundToInt(rect.y), Mathf.RoundToInt(rect.width), Mathf.RoundToInt(rect.height), Describe(item.Item1));
            }

            return (text + WorldView.Dump() + RoomView.Dump()).TrimEnd();
        }

        /// <summary>
        ///     The first visible GUI object, in the order dump lists them, with its centre on screen
        ///     and that name, or path ending ("Parent/Child"), or sprite (off, on or localized), or text.
        /// </summary>
        public static GuiObject Find(string name)
        {
            var screen = new Rect(0, 0, Screen.width, Screen.height);
            return Engine.RootObjects.SelectMany(root => Visible(root.transform, ""))
                .Where(o => o.Item2.EndsWith("/" + name) || Shows(o.Item1, name))
                .Select(o => o.Item1)
                .FirstOrDefault(o => screen.Contains(Round(Centre(ScreenRect(o)))));
        }

        /// <summary>The object's rectangle in screen pixels, y from the top.</summary>
        public static Rect ScreenRect(GuiObject gui)
        {
            var rect = OnScreen(gui.Gui.GetComponent<Camera>(), gui.WorldBounds);

            // A box given a negative size spans the other way from its position.
            return Rect.MinMaxRect(Mathf.Min(rect.x, rect.xMax), Mathf.Min(rect.y, rect.yMax), Mathf.Max(rect.x, rect.xMax), Mathf.Max(rect.y, rect.yMax));
        }

        /// <summary>
        ///     A world rectangle seen by an orthographic camera, in screen pixels, y from the top: the
        ///     camera's position is the screen's centre, its orthographicSize half the screen's height.
        /// </summary>
        internal static Rect OnScreen(Camera camera, Rect world)
        {
            var centre = camera.transform.position;
            float scale = Screen.height / (camera.orthographicSize * 2);
            return new Rect(Screen.width / 2f + (world.x - centre.x) * scale, Screen.height / 2f - (world.yMax - centre.y) * scale, world.width * scale, world.height * scale);
        }

        // A text as dump prints it: in quotes, its line breaks as \n.
        internal static string Quoted(string text)
        {
            return "\"" + (text ?? string.Empty).Replace("\n", "\\n") + "\"";
        }

        private static string Describe(GuiObject gui)
        {
            string detail = string.Empty;
            float alpha = 1;
            var label = gui as GuiLabel;
            if (label != null)
            {
                detail = string.IsNullOrEmpty(label.Text) ? string.Empty : " " + Quoted(label.Text);
                alpha = label.Alpha;
            }

            var scrolled = gui as GuiScrollableLabel;
            if (scrolled != null && !string.IsNullOrEmpty(scrolled.Text))
            {
                detail = " " + Quoted(scrolled.Text);
            }

            var sprite = gui as GuiSprite;
            if (sprite != null)
            {
                detail = " sprite " + sprite.Sprite.SpriteName;
                alpha = sprite.Alpha;
            }

            return alpha < 0.995f ? detail + string.Format(CultureInfo.InvariantCulture, " alpha {0:0.00}", alpha) : detail;
        }

        // The visible GUI objects under the transform with their paths of GUI names.
        private static System.Collections.Generic.IEnumerable<Tuple<GuiObject, string>> Visible(Transform transform, string path)
        {
            if (!transform.gameObject.activeSelf)
            {
                yield break;
            }

            var gui = transform.gameObject.GetComponent(typeof(GuiObject)) as GuiObject;
            if (gui != null)
            {
                if (!gui.Visible)
                {
                    yield break;
                }

                path = path + "/" + gui.name;
                yield return Tuple.Create(gui, path);
            }

            for (var i = 0; i < transform.childCount; i++)
            {
                foreach (var item in Visible(transform.GetChild(i), path))
                {
                    yield return item;
                }
            }
        }

        private static bool Shows(GuiObject gui, string name)
        {
            var sprite = gui as GuiSprite;
            if (sprite == null)
            {
                var label = gui as GuiLabel;
                return label != null && label.Text == name;
            }

            var current = sprite.Sprite.SpriteName ?? string.Empty;
            return current == name || current == name + "Hit" || current.StartsWith(name + "_");
        }

        public static Vector2 Centre(Rect rect)
        {
            return new Vector2(rect.x + rect.width / 2, rect.y + rect.height / 2);
        }

        // To whole pixels, as dump prints them.
        private static Vector2 Round(Vector2 point)
        {
            return new Vector2(Mathf.Round(point.x), Mathf.Round(point.y));
        }

        private static float Flip(float y)
        {
            return Screen.height - y;
        }

        private static float Number(string word)
        {
            float value;
            return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : float.NaN;
        }
    }
}
