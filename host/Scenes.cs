using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    ///     Does the part of Unity's scene files: for each scene name the game loads, creates the
    ///     scene's root script object and fills the inspector fields it reads from Resources.
    ///     Each scene of the game adds its builder to <see cref="Builders" />.
    /// </summary>
    public static class Scenes
    {
        public const string First = "SceneLanguage";

        public static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>
        {
            { "SceneLanguage", () => Root<SceneLanguage>("SceneLanguage") },
            { "SceneMenu", BuildMenu },
            { "SceneGameplay", () => Root<SceneGameplay>("SceneGameplay").scenarioIndex = Resources.Load<ScenarioIndex>("Index/Scenarios") },
            { "MinigameGeo", GeoScene.Build },
            { "MinigameWordsoup", WordsoupScene.Build },
            { "MinigameHangingMan", HangmanScene.Build },
            { "MinigameLabyrinth", LabyrinthScene.Build },
            { "MinigameBoxes", BoxesScene.Build },
            { "SceneResults", () => Root<SceneResults>("SceneResults") },
        };

        /// <summary>The scene last loaded (or asked for, when the table has no builder for it).</summary>
        public static string Current { get; private set; }

        /// <summary>
        ///     Starts the engine afresh on the game's Resources and the given PlayerPrefs file
        ///     and loads the first scene, as the player did when the game was launched.
        /// </summary>
        public static void Start(string prefsPath, string scene = First)
        {
            Engine.Reset();
            Engine.ResourcesPath = FindResources();
            Engine.PrefsPath = prefsPath;
            Engine.SceneBuilder = Build;
            Build(scene);
            Engine.Step();
        }

        public static void Build(string name)
        {
            Current = name;
            Action builder;
            if (Builders.TryGetValue(name, out builder))
            {
                builder();
            }
            else
            {
                Debug.Log("Scene '" + name + "' is not in this build");
            }
        }

        /// <summary>
        ///     002_Assets/Resources of the checkout that holds the working folder or the program,
        ///     else of the checkout the program was built from.
        /// </summary>
        public static string FindResources()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    var path = Path.Combine(dir.FullName, "002_Assets", "Resources");
                    if (Directory.Exists(path))
                    {
                        return path;
                    }
                }
            }

            return typeof(Scenes).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                .First(a => a.Key == "ResourcesPath").Value;
        }

        private static T Root<T>(string name) where T : Component
        {
            return new GameObject(name).AddComponent<T>();
        }

        private static void BuildMenu()
        {
            var menu = Root<SceneMenu>("SceneMenu");
            menu.scenarioIndex = Resources.Load<ScenarioIndex>("Index/Scenarios");
            menu.minigameIndex = Resources.Load<MinigameIndex>("Index/Minigames");
        }
    }
}
