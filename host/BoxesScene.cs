using MinigameBoxes;
using UnityEngine;

namespace Host
{
    /// <summary>
    ///     The scene MinigameBoxes without its level art: a top-down view (the main camera, 10 units
    ///     high, centred on the origin) with the box at the fair entrance (bottom left), the
    ///     NORVATIX stand's delivery spot (top right), the six waypoints the people walk between,
    ///     the prefabs the game clones (a person, a floating score) and the tile map laid from
    ///     Resources/Minigames/Boxes/map.txt.
    /// </summary>
    public static class BoxesScene
    {
        public const string Name = "MinigameBoxes";
        public const string Folder = "Minigames/Boxes/";

        // Boxes to deliver.
        public const int Boxes = 7;

        public static readonly Vector3 Entrance = new Vector3(-5f, -3f, 0f);
        public static readonly Vector3 Stand = new Vector3(5f, 3f, 0f);

        // Pairs of patrol ends across the way, for the people standing at (-1.47, -0.36),
        // (0.77, 1.97) and (3.12, 1.88).
        private static readonly Vector2[] Waypoints =
        {
            new Vector2(-1.47f, -2.5f), new Vector2(-1.47f, 2f),
            new Vector2(0.77f, 3.5f), new Vector2(0.77f, -1.5f),
            new Vector2(3.12f, -1f), new Vector2(3.12f, 4f),
        };

        public static void Build()
        {
            var camera = new GameObject("Main Camera").AddComponent<Camera>();
            camera.isOrthoGraphic = true;
            camera.transform.position = new Vector3(0f, 0f, -10f);

            // The map's and the game's Awake read their fields: these are filled first, as Unity loads them.
            var mapObject = new GameObject("Map");
            mapObject.SetActive(false);
            var map = mapObject.AddComponent<MinigamesBoxes>();
            map.mapData = Resources.Load<TextAsset>(Folder + "map");
            map.tileTexture = Resources.Load<Texture2D>(Folder + "tiles");
            map.tileChars = new[] { ".", "#" };
            mapObject.SetActive(true);

            // Prefabs are kept out of play under an inactive holder; their clones come out active.
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);

            var person = new GameObject("Person");
            person.transform.parent = prefabs.transform;
            person.AddComponent<BoxCollider2D>();
            person.AddComponent<Person>();

            var scoreFx = new GameObject("ScoreFX");
            scoreFx.transform.parent = prefabs.transform;
            scoreFx.AddComponent<TextMesh>();
            scoreFx.AddComponent<ScoreFX>();

            var box = new GameObject("PlayObject");
            box.transform.position = Entrance;
            box.AddComponent<Rigidbody2D>();
            box.AddComponent<BoxCollider2D>();
            box.AddComponent<PlayObject>();

            var target = new GameObject("Target");
            target.transform.position = Stand;
            var spot = target.AddComponent<BoxCollider2D>();
            spot.size = new Vector2(1.5f, 1.5f);
            spot.isTrigger = true;

            var root = new GameObject(Name);
            root.SetActive(false);
            var game = root.AddComponent<Main>();
            game.lives = Boxes;
            game.playerObject = box;
            game.Person = person;
            game.ScoreFX = scoreFx;
            for (var i = 0; i < Waypoints.Length; i++)
            {
                var waypoint = new GameObject("Waypoint" + (i + 1));
                waypoint.transform.position = Waypoints[i];
                game.Waypoints.Add(waypoint);
            }

            game.BoxesGuiTexture = Resources.Load<Texture2D>(Folder + "gui");
            game.BoxesWordsgeoGuiData = Resources.Load<TextAsset>(Folder + "gui");
            game.BoxesGuiInstruction = Resources.Load<Texture2D>(Folder + "instructions");
            game.BoxesGuiInstructionData = Resources.Load<TextAsset>(Folder + "instructions");
            root.SetActive(true);
        }
    }
}
