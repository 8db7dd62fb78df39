using UnityEngine;

namespace Host
{
    /// <summary>
    ///     The scene MinigameWordsoup: the word soup's root script with its sprite sheet, its help
    ///     pages and its quiz (Resources/Minigames/Wordsoup).
    /// </summary>
    public static class WordsoupScene
    {
        private const string Folder = "Minigames/Wordsoup/";

        public static void Build()
        {
            var game = new GameObject("MinigameWordsoup").AddComponent<MinigameWordsoup.MinigameWordsoup>();
            game.WordsoupGuiTexture = Resources.Load<Texture2D>(Folder + "gui");
            game.WordsoupGuiData = Resources.Load<TextAsset>(Folder + "gui");
            game.WordsoupGuiInstruction = Resources.Load<Texture2D>(Folder + "instructions");
            game.WordsoupGuiInstructionData = Resources.Load<TextAsset>(Folder + "instructions");
            game.quizData = Resources.Load<MinigameWordsoup.WordsoupQuizData>(Folder + "WordsoupQuiz");
        }
    }
}
