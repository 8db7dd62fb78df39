using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // What the tests that play through the start share: a PlayerPrefs file of their own, the engine
    // reset after each test, and looks and taps that fail telling what is on screen.
    public abstract class Played : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own prefs file, so saved progress never carries into another
        /// test.
        /// </summary>
        protected readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");

        public void Dispose()
        {
            Engine.Reset();
            File.Delete(prefs);
        }

        // The first live script of that type in the scene.
        protected static T Find<T>() where T : Component
        {
            return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
        }

        protected static void Shows(string name)
        {
            // On failure the message carries the whole screen dump.
            Assert.True(Player.Find(name) != null, name + " is not on screen:\n" + Player.Dump());
        }

        // Taps the visible object of that name, then runs the game that long.
        protected static void Tap(string name, float wait = 0)
        {
            Assert.True(Player.Tap(name), name + " is not on screen:\n" + Player.Dump());
            Engine.Run(wait);
        }

        // What the game prints while it does that.
        protected static string Printed(Action action)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                // Restored even when the action throws, or later output would go on into the
                // writer.
                Console.SetOut(console);
            }
            return output.ToString();
        }

        // The help pages a minigame shows first or from its info icon, turned one tap each.
        protected static void TurnHelpPages(int pages)
        {
            for (var page = 1; page <= pages; page++)
            {
                Shows("helpimage" + page);
                // One tap anywhere in the box turns a page. After the last page the box must be
                // gone.
                Player.Tap(512, 300);
            }
            Assert.Null(Player.Find("InstructionBox"));
        }

        // The Fair scenario started from the menu, as the player does, then run that long.
        protected void StartFair(float wait)
        {
            Scenes.Start(prefs, "SceneMenu");
            Global.Instance.StartGame("Fair");
            Engine.Run(wait);
        }
    }
}
