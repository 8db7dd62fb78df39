/*
 * Plays the language screen and the main menu through the start. Each test opens SceneMenu, waits
 * out its animation, taps named GUI elements and checks which menu is shown, the global language
 * and volume, saved preferences and the current scene. Shown reports which of several named
 * elements is on screen, so a test can tell which menu is up. Settings and the language choice are
 * checked against the prefs file, and a second Menu call shows they survive a restart.
 */
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The language screen and the menus, played through the start as a player would.
    [Collection("Engine")]
    public class MenuTests : Played
    {
        // The main menu, once its opening animation is over.
        private void Menu()
        {
            Scenes.Start(prefs, "SceneMenu");
            // 4.5 seconds cover the opening animation so the first tap reaches a button.
            Engine.Run(4.5f);
        }

        private static string Shown(params string[] names)
        {
            // The first name found, in argument order, or null when none is shown.
            return names.FirstOrDefault(n => Player.Find(n) != null);
        }

        [Fact]
        public void TheFirstScreenSetsAndSavesTheLanguageAndOpensTheMenu()
        {
            // Typed as at the start's prompt.
            var printed = new System.Collections.Generic.List<string>();
            Scenes.Start(prefs);
            // Execute runs a prompt command and hands its printed output to the callback; wait and
            // tap print nothing here, so the dump's text is printed[0] and stays the only entry.
            Assert.True(Player.Execute("wait 1.5", printed.Add));
            Assert.True(Player.Execute("dump", printed.Add));
            Assert.Contains("\"Choose your language\"", printed[0]);
            // Every language in Global.Languages has a button whose sprite name ends in its
            // upper-cased code.
            Assert.All(Global.Languages, l => Assert.Contains("sprite btnOptLanguage" + l.ToUpperInvariant(), printed[0]));

            Assert.True(Player.Execute("tap btnOptLanguageES", printed.Add));
            Assert.True(Player.Execute("wait 1", printed.Add));
            Assert.Single(printed);
            Assert.Equal("SceneMenu", Scenes.Current);
            Assert.Equal("es", Global.Instance.Language);
            // The choice is written to the prefs file at once, not only held in memory.
            Assert.Contains("\"es\"", File.ReadAllText(prefs));
        }

        [Fact]
        public void TheMainMenuOpensEachMenuAndBackReturnsAlongTheWay()
        {
            Menu();
            foreach (var (button, menu) in new[] { ("btnStartGame", "ScenarioMenu"), ("Minigames", "MinigamesMenu"), ("iconSettings", "SettingsMenu"), ("iconInfo", "CreditsMenu") })
            {
                // Shown returning the submenu means MainMenu is no longer found; after Back,
                // MainMenu is found again.
                Tap(button, 1.5f);
                Assert.Equal(menu, Shown("MainMenu", menu));
                Tap("btnBack", 1.5f);
                Assert.Equal("MainMenu", Shown("MainMenu", menu));
            }

            // Credits opened from Settings go back to Settings, not to the main menu.
            Tap("iconSettings", 1.5f);
            Tap("iconInfo", 1.5f);
            Tap("btnBack", 1.5f);
            Assert.NotNull(Player.Find("SettingsMenu"));
        }

        [Fact]
        public void SettingsChangeTheLanguageAndVolumeAndTheNextRunKeepsThem()
        {
            Menu();
            Tap("iconSettings", 1.5f);
            Tap("btnOptLanguagePT", 0);
            var bar = Player.ScreenRect(Player.Find("GuiSlider"));
            var handle = Player.ScreenRect(Player.Find("Handle"));
            // Dragging the handle to the bar's centre sets a volume near 0.5; mute and max then
            // set exactly 0 and 1.
            Player.Drag(handle.x + handle.width / 2, bar.y + bar.height / 2, bar.x + bar.width / 2, bar.y + bar.height / 2);
            Assert.Equal(0.5f, Global.Instance.SoundVolume, 1);
            Tap("SoundMute", 0);
            Assert.Equal(0f, Global.Instance.SoundVolume);
            Tap("SoundMax", 0);
            Assert.Equal(1f, Global.Instance.SoundVolume);
            // A last drag to a quarter of the bar leaves a volume that must survive the restart
            // below.
            Player.Drag(bar.xMax, bar.y + bar.height / 2, bar.x + bar.width / 4, bar.y + bar.height / 2);
            var volume = Global.Instance.SoundVolume;

            Tap("btnBack", 1.5f);
            Tap("btnStartGame", 1.5f);
            // The scenario menu now labels its new-game option in Portuguese, so the language
            // applies at once.
            Assert.NotNull(Player.Find("Novo"));

            Menu();
            Assert.Equal("pt", Global.Instance.Language);
            Assert.Equal(volume, Global.Instance.SoundVolume);
        }

        [Fact]
        public void DeleteAllClearsTheSavedDataOnlyWhenConfirmed()
        {
            Menu();
            // A key written straight to PlayerPrefs gives Delete All something to remove.
            PlayerPrefs.SetString("Fair", "saved");
            Tap("iconSettings", 1.5f);
            Tap("btnDeleteAll", 0.5f);
            Tap("NO", 0.5f);
            Assert.True(PlayerPrefs.HasKey("Fair"));

            Tap("btnDeleteAll", 0.5f);
            Assert.NotNull(Player.Find("Delete all saved game data?"));
            Tap("YES", 0.5f);
            Assert.False(PlayerPrefs.HasKey("Fair"));
            Assert.Null(Player.Find("MessageBox"));
        }

        [Fact]
        public void CreditsChangeLogosByThemselvesAndOnNextAndPrevious()
        {
            string[] logos = { "ISEP_1", "vcampus_2", "gabrovo_3", "kaunas_4", "inveslan_5", "HRDC_6", "Pelotas_7", "UFRGS_8" };
            Menu();
            Tap("iconInfo", 0.5f);
            Assert.Equal("ISEP_1", Shown(logos));
            // After 2.5 seconds with no taps, the logo has moved on to the second by itself.
            Engine.Run(2.5f);
            Assert.Equal("vcampus_2", Shown(logos));

            Tap("btnNext", 0);
            Assert.Equal("gabrovo_3", Shown(logos));
            Tap("btnPrevious", 0);
            Tap("btnPrevious", 5);
            Assert.Equal("ISEP_1", Shown(logos));
        }

        [Fact]
        public void AScenarioFrameShowsItsProgressTellsItsDescriptionAndStartsIt()
        {
            Menu();
            Tap("btnStartGame", 1.5f);
            Assert.NotNull(Player.Find("New"));
            // A SaveEntry named Progress with Value1 0.25 under the scenario's key shows as 25%
            // once the menu is left and opened again.
            PlayerPrefs.SetString("Fair", new SaveGame.SaveEntry { Name = "Progress", Value1 = "0.25" }.ToString());
            Tap("btnBack", 1.5f);
            Tap("btnStartGame", 1.5f);
            Assert.NotNull(Player.Find("25%"));

            Tap("ScenarioFrame0/GuiButton", 0.5f);
            var text = Player.Find("DialogueLabel") as GuiLabel;
            Assert.StartsWith("Represent NORVATIX", text.Text);
            // Up to ten speech taps clear the scenario's description.
            for (var i = 0; i < 10 && Player.Find("DialogueLabel") != null; i++)
            {
                Tap("SpeechClick", 0.1f);
            }
            Assert.Null(Player.Find("DialogueLabel"));

            Player.Drag(700, 400, 300, 400);
            Tap("ScenarioFrame0/Frame", 2);
            Assert.Equal("SceneGameplay", Scenes.Current);
            Assert.NotNull(Global.Instance.GameState);
        }

        [Fact]
        public void DraggingTheMinigameCarouselMovesAndSnapsAndATapStartsTheMinigame()
        {
            Menu();
            Tap("Minigames", 1.5f);
            Player.Drag(700, 400, 400, 400);
            Engine.Run(3);
            var frame = Player.ScreenRect(Player.Find("ScenarioFrame1/Frame"));
            // A 300-pixel drag moves one frame on; after 3 seconds frame 1's centre sits at the
            // screen's horizontal middle, to the nearest pixel.
            Assert.Equal(Screen.width / 2, frame.x + frame.width / 2, 0);

            Player.Tap(Screen.width / 2, Screen.height / 2);
            Engine.Run(2);
            Assert.Equal("MinigameWordsoup", Scenes.Current);
        }

        [Fact]
        public void ShareButtonsOpenTheirUrlAndEscapeQuits()
        {
            Menu();
            // Printed collects what the engine logs during the tap; the share button's address
            // appears there as an OpenURL line.
            Assert.Contains("OpenURL: https://www.linkedin.com/shareArticle", Printed(() => Tap("btnLinkedin", 0)));

            // Escape on the main menu asks the engine to quit.
            Player.Key(KeyCode.Escape);
            Assert.True(Engine.QuitRequested);
        }
    }
}
