/*
 * Builds the hangman minigame scene as one game object carrying the MinigameHangman script, then
 * fills its sprite sheet, instruction pages and quiz from assets under Folder in Resources.
 */
using MinigameHangingMan;
using UnityEngine;

namespace Host
{
    /// <summary>
    ///     Scene MinigameHangingMan: the Hangman script with its sprite sheet, help pages and quiz
    ///     from Resources/Minigames/Hangman.
    /// </summary>
    public static class HangmanScene
    {
        public const string Name = "MinigameHangingMan";
        public const string Folder = "Minigames/Hangman/";

        public static void Build()
        {
            var game = new GameObject(Name).AddComponent<MinigameHangman>();
            // The texture and the TextAsset share a path; Resources.Load picks each by the type
            // asked for.
            game.HangmanGUITexture = Resources.Load<Texture2D>(Folder + "gui");
            game.HangmanGUITextureData = Resources.Load<TextAsset>(Folder + "gui");
            game.HangmanGuiInstruction = Resources.Load<Texture2D>(Folder + "instructions");
            game.HangmanGeoquizGuiInstructionData = Resources.Load<TextAsset>(Folder + "instructions");
            game.Quizdata = Resources.Load<HangmanQuizData>(Folder + "HangmanQuiz");
        }
    }
}
