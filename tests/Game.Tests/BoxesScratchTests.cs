using System;
using System.IO;
using Host;
using MinigameBoxes;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    [Collection("Engine")]
    public class BoxesScratchTests
    {
        private readonly ITestOutputHelper output;
        public BoxesScratchTests(ITestOutputHelper output) { this.output = output; }

        [Fact]
        public void Scratch()
        {
            Scenes.Start(Path.GetTempFileName(), BoxesScene.Name);
            Engine.Run(2);
            var main = (Main)UnityEngine.Object.FindObjectOfType(typeof(Main));
            var box = main.playerObject;
            output.WriteLine("box " + box.transform.position + " grabed " + box.GetComponent<PlayObject>().grabed + " cam " + (Camera.main != null));
            output.WriteLine("world " + Camera.main.ScreenToWorldPoint(new Vector3(128, 154, 0)));
            output.WriteLine("overlap " + Physics2D.OverlapPoint(new Vector2(-5, -3)));
            for (var i = 0; i <= 20; i++)
            {
                Engine.SetMouse(Mathf.Lerp(128, 896, i / 20f), Mathf.Lerp(154, 614, i / 20f), true);
                Engine.Step();
                output.WriteLine("box " + box.transform.position + " v " + box.GetComponent<Rigidbody2D>().velocity);
            }
        }
    }
}
