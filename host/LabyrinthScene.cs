using System.Collections.Generic;
using MinigameLabyrinth;
using UnityEngine;

namespace Host
{
    /// <summary>
    ///     The texts of the Labyrinth scene (Resources/Minigames/Labyrinth/Labyrinth.json): the
    ///     narrator's first words, the quit question and, for each trigger group, the messages of its
    ///     delivery points in their order.
    /// </summary>
    public class LabyrinthLevel : ScriptableObject
    {
        public string InitialInstruction;

        public LocalizedString QuitMessage;

        public List<List<string>> Routes;
    }

    /// <summary>
    ///     The scene MinigameLabyrinth without its maze: the player (a character controller) at the
    ///     start of a corridor that runs ahead (+z) on two floors; along it, the delivery points of
    ///     each trigger group (all groups at the same spots: the first half on the ground floor, the
    ///     rest upstairs), then the stairs up, whose landing is the upper corridor's start; behind
    ///     that landing the stairs down, landing before the stairs up, facing back.
    /// </summary>
    public static class LabyrinthScene
    {
        public const string Folder = "Minigames/Labyrinth/";

        // Between spots along a corridor: a few drags of the thumb pad at full speed.
        public const float Spacing = 40f;

        // Height of the upper floor above the ground floor.
        public const float FloorHeight = 20f;

        // Sides of a spot's trigger box, more than a step (2.5 a frame) so that walking can't skip it.
        private const float SpotSize = 6f;

        public static void Build()
        {
            var level = Resources.Load<LabyrinthLevel>(Folder + "Labyrinth");

            var player = new GameObject("Player");
            player.AddComponent<CharacterController>();
            player.transform.position = new Vector3(0f, 1f, 0f);

            var game = new GameObject("MinigameLabyrinth").AddComponent<MinigameLabyrinth.MinigameLabyrinth>();
            game.Player = player;
            game.InitialInstruction = level.InitialInstruction;
            game.QuitMessage = level.QuitMessage;
            game.labyrinthGuiTexture = Resources.Load<Texture2D>(Folder + "gui");
            game.labyrinthGuiData = Resources.Load<TextAsset>(Folder + "gui");
            game.TriggerList = new List<TriggerScript>();
            game.TriggerGroupList = new List<GameObject>();
            for (var group = 0; group < level.Routes.Count; group++)
            {
                var groupObject = new GameObject("TriggerGroup" + group);
                var route = level.Routes[group];
                for (var i = 0; i < route.Count; i++)
                {
                    var upstairs = i >= (route.Count + 1) / 2;
                    var along = upstairs ? i - (route.Count + 1) / 2 : i;
                    var spot = Trigger("Point" + (i + 1), groupObject.transform, Spot(upstairs, along + 1));
                    spot.AddComponent<TriggerScript>().Message = route[i];
                }

                game.TriggerGroupList.Add(groupObject);
            }

            var up = Trigger("StairsUp", null, Spot(false, 4)).AddComponent<StairsScript>();
            up.target = new GameObject("UpperLanding").transform;
            up.target.position = Spot(true, 0);
            var down = Trigger("StairsDown", null, Spot(true, -1)).AddComponent<StairsScript>();
            down.target = new GameObject("LowerLanding").transform;
            down.target.position = Spot(false, 3.5f);
            down.target.rotation = Quaternion.Euler(0f, 180f, 0f);
        }

        /// <summary>The centre of the spot that many spacings along a floor's corridor.</summary>
        public static Vector3 Spot(bool upstairs, float along)
        {
            return new Vector3(0f, upstairs ? 1f + FloorHeight : 1f, along * Spacing);
        }

        private static GameObject Trigger(string name, Transform parent, Vector3 position)
        {
            var trigger = new GameObject(name);
            trigger.transform.parent = parent;
            trigger.transform.position = position;
            var box = trigger.AddComponent<BoxCollider>();
            box.size = Vector3.one * SpotSize;
            box.isTrigger = true;
            return trigger;
        }
    }
}
