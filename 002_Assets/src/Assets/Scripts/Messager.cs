/*
 * Shows temporary on-screen messages, each with a countdown in seconds. Update subtracts frame
 * time and drops expired entries, and OnGUI draws the rest newest first on a yellow box that is 16
 * pixels tall per message.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Messager : MonoSingleton<Messager>
{
    private readonly List<MessagerItem> items = new List<MessagerItem>();

    public void Add(string message, float duration)
    {
        var item = new MessagerItem
        {
            Message = message,
            Lifetime = duration
        };

        items.Add(item);
    }

    private void OnGUI()
    {
        if (items.Count > 0)
        {
            GUI.color = Color.yellow;

            GUI.Box(new Rect(0, 0, Screen.width, items.Count*16), string.Empty);
            GUI.Label(new Rect(0, 0, Screen.width, Screen.height), SystemHelper.StringJoin("\n", items.Select(item => item.Message).Reverse()));

            GUI.color = Color.white;
        }
    }

    private void Update()
    {
        var dt = Time.deltaTime;

        foreach (var item in items)
            item.Lifetime -= dt;

        // Zero or negative durations are removed on the next Update.
        items.RemoveAll(item => item.Lifetime <= 0);
    }

    private class MessagerItem
    {
        public float Lifetime;
        public string Message;
    }
}
