// Stand-in for the Unity engine (UnityEngine): assets, rendering, audio and animation. Headless,
// so all of it is inert: the objects keep the values the game gives them.
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class TextAsset : Object
    {
        private readonly byte[] content;

        internal TextAsset(byte[] content)
        {
            this.content = content;
        }

        public string text
        {
            get
            {
                using (var reader = new StreamReader(new MemoryStream(content)))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public byte[] bytes
        {
            get { return content; }
        }
    }

    public sealed class Texture2D : Object
    {
        private Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }

        public int height { get; private set; }

        // The size sits in the PNG header (IHDR), big-endian, at bytes 16 and 20.
        internal static Texture2D FromPng(byte[] png, string name)
        {
            if (png.Length < 24)
            {
                return null;
            }
            return new Texture2D(BigEndian(png, 16), BigEndian(png, 20)) { name = name };
        }

        private static int BigEndian(byte[] bytes, int offset)
        {
            return (bytes[offset] << 24) | (bytes[offset + 1] << 16) | (bytes[offset + 2] << 8) | bytes[offset + 3];
        }
    }

    public sealed class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsToUnits)
        {
            return new Sprite { name = texture == null ? null : texture.name };
        }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// This always gives a new shader with the name, even for an unknown name, where Unity
        /// returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public sealed class Material : Object
    {
        public Material(Shader shader)
        {
            name = shader == null ? null : shader.name;
        }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; }

        public int[] triangles { get; set; }

        public Color[] colors { get; set; }

        /// <summary>
        /// Both recalculations do nothing in this stub, while Unity derives the mesh's bounds and
        /// normals from its vertices.
        /// </summary>
        public void RecalculateBounds()
        {
        }

        public void RecalculateNormals()
        {
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        public Material sharedMaterial { get; set; }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[0];

        public bool useWorldSpace { get; set; } = true;

        public void SetVertexCount(int count)
        {
            Array.Resize(ref positions, count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }

        public void SetColors(Color start, Color end)
        {
        }

        public void SetWidth(float start, float end)
        {
        }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; }

        public Color color { get; set; } = Color.white;
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        Depth = 3
    }

    public static class GUI
    {
        public static Color color { get; set; }

        public static void Box(Rect position, string text)
        {
        }

        public static void Label(Rect position, string text)
        {
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; set; }
    }

    public sealed class AudioSource : Component
    {
        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public bool loop { get; set; }

        /// <summary>
        /// Play and the other playback calls here make no sound and change nothing, unlike Unity's
        /// AudioSource.
        /// </summary>
        public void Play()
        {
        }

        public void Pause()
        {
        }

        public void Stop()
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
        }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public sealed class Animation : Component
    {
        public AnimationClip clip { get; set; }

        /// <summary>
        /// This stub holds at most one clip, where Unity's Animation can hold many, so the count is
        /// only ever 0 or 1.
        /// </summary>
        public int GetClipCount()
        {
            return clip == null ? 0 : 1;
        }

        public AnimationClip GetClip(string name)
        {
            return clip != null && clip.name == name ? clip : null;
        }

        public void CrossFade(string animation)
        {
        }
    }
}
