/*
 * Lists minigames as data and lets minigame scenes talk to the global controller. StartMinigame
 * looks an id up in a fixed table of six actions, each of which fades out and then loads that
 * minigame's scene. GetValue and SetValue read and write variables in the running scenario's
 * virtual machine, while OnStart fades the screen back in and ResumeGame returns to the scenario
 * or the menu.
 */
using System.Collections.Generic;
using UnityEngine;

public class MinigameIndex : ScriptableObject
{
    public List<MinigameInfo> Minigames = new List<MinigameInfo>();
}

[System.Serializable]
public class MinigameInfo
{
    public string Id;
    public string Name;
    public string ThumbImage;
}

public static class Minigames
{
    /// <summary>
    /// Keys are the ids callers pass and do not always match scene names; for example, Hangman
    /// loads MinigameHangingMan.
    /// </summary>
    private static readonly Dictionary<string, System.Action> Actions = new Dictionary<string, System.Action>
    {
        { "Geo", Geo },
        { "Wordsoup", Wordsoup },
        { "Labyrinth", Labyrinth },
        { "Hangman", Hangman },
        { "Crossedwords", Crossedwords },
        { "Boxes", Boxes }
    };

    public static object GetValue(string name)
    {
        // Returns null when no scenario is running, which callers cannot tell apart from a
        // variable that holds null.
        if (MonoSingleton<Global>.Instance.GameState != null) {
            return MonoSingleton<Global>.Instance.GameState.Dynamic.VirtualMachine.GetVar(name);
        }

        return null;
    }

    public static void OnStart()
    {
        // Fades in with no follow-up action.
        MonoSingleton<Global>.Instance.FadeIn(null);
    }

    public static void ResumeGame()
    {
        MonoSingleton<Global>.Instance.ResumeGame();
    }

    public static void SetValue(string name, object value)
    {
        // With no scenario loaded the write is dropped without notice.
        if (MonoSingleton<Global>.Instance.GameState == null) {
            return;
        }

        MonoSingleton<Global>.Instance.GameState.Dynamic.VirtualMachine.SetVar(name, value);
    }

    public static void StartMinigame(string id)
    {
        System.Action action;

        // Unknown ids do nothing.
        if (Actions.TryGetValue(id, out action)) {
            SystemHelper.Run(action);
        }
    }

    private static void Geo()
    {
        MonoSingleton<Global>.Instance.FadeOut(() => { Application.LoadLevel("MinigameGeo"); });
    }

    private static void Wordsoup()
    {
        MonoSingleton<Global>.Instance.FadeOut(() => { Application.LoadLevel("MinigameWordsoup"); });
    }

    private static void Labyrinth()
    {
        MonoSingleton<Global>.Instance.FadeOut(() => { Application.LoadLevel("MinigameLabyrinth"); });
    }

    private static void Hangman()
    {
        MonoSingleton<Global>.Instance.FadeOut(() => { Application.LoadLevel("MinigameHangingMan"); });
    }

    private static void Crossedwords()
    {
        MonoSingleton<Global>.Instance.FadeOut(() => { Application.LoadLevel("MinigameCrosswords"); });
    }

    private static void Boxes()
    {
        MonoSingleton<Global>.Instance.FadeOut(() => { Application.LoadLevel("MinigameBoxes"); });
    }
}
