/*
 * Keeps the single persistent game controller: on Awake it builds the GUI, loads the translation
 * table and sprite sheets, creates a full-screen black fader and the input manager, then applies
 * saved settings. Every scene change here goes through the fader, so StartGame, ResumeGame,
 * ShowResults and EndGame fade out and then load a scene by name, while EndGame(false) loads the
 * menu straight after an instant fader call. The running scenario lives in GameState, which is
 * non-null only between a successful StartGame and EndGame, and IsPlayingScenario and ResumeGame
 * branch on it. Settings are read from and written to PlayerPrefs under two keys.
 */
using System.Collections;
using Obrerix.Model;
using UnityEngine;
using Application = UnityEngine.Application;
using Color = UnityEngine.Color;
using Debug = UnityEngine.Debug;
using Screen = UnityEngine.Screen;

public class Global : MonoSingleton<Global>
{
    public const string Date = "2014080401";


    public const string SceneGameplay = "SceneGameplay";
    public const string SceneMenu = "SceneMenu";
    public const string SceneResults = "SceneResults";

    // Base shareing urls.
    public const string FacebookShareUrl = "https://www.facebook.com/sharer/sharer.php?u=http://game-project.example/";
    public const string GooglePlusShareUrl = "https://plus.google.com/share?url=http://game-project.example/";
    public const string TwitterShareUrl = "https://twitter.com/home?status=The%20Globall%20Manager%20game%20makes%20you%20learn%20business%20and%20language%20skills!%20(iOS/Android/Desktop/Web)%20%23seriousgames%20%23gbl%20http://game-project.example/";
    public const string LinkedinShareUrl = "https://www.linkedin.com/shareArticle?mini=true&url=http://game-project.example&title=Globall%20Manager%20Serious%20Game&summary=The%20Globall%20Manager%20game%20makes%20you%20learn%20business%20and%20language%20skills!%20(iOS/Android/Desktop/Web)&source=";


    public const bool DebugLocalization = false;
    public const bool EnableSaves = true;

    /// <summary>
    /// Language codes the game offers; the Language property itself accepts any string and does not
    /// check it against this list.
    /// </summary>
    public static readonly string[] Languages = new[] { "en", "pt", "es", "lt", "bg", "gr", "br" };

    public static bool Enable3D = true;

    public SpriteFont FontNormal;

    public Gui Gui;
    public SpriteSheet GuiSpriteSheet;
    public GuiTranslation guiTranslation;
    private FaderScript fader;
    /// <summary>
    /// Default language, kept unless LoadSettings finds a stored one.
    /// </summary>
    private string language = "en";
    public SpriteSheet InstructionsSpriteSheet;
    public float SoundVolume = 1.0f;

    public GameState GameState
    {
        get; private set;
    }

    public bool IsPlayingScenario
    {
        get { return GameState != null; }
    }

    protected override bool IsPersistent
    {
        get { return true; }
    }

    public string Language
    {
        get { return language; }
        set
        {
            // The GUI is re-localized at once when it exists; otherwise only the stored code
            // changes.
            language = value;

            if (Gui != null) {
                Gui.Localize(value);
            }
        }
    }

    public void EndGame(bool fade = true)
    {
        if (GameState != null) {
            // Destroys the scenario's object and clears the reference, so IsPlayingScenario turns
            // false and a later StartGame may run again.
            Destroy(GameState.gameObject);
            GameState = null;
        }

        if (!fade) {
            fader.InInstant();
            Application.LoadLevel(SceneMenu);
        } else {
            FadeOut(() => { Application.LoadLevel(SceneMenu); });
        }
    }

    public void FadeIn(System.Action action)
    {
        fader.In(action);
    }

    public void FadeInInstant()
    {
        fader.InInstant();
    }

    public IEnumerator FadeInWait()
    {
        return fader.InWait();
    }

    public void FadeOut(System.Action action)
    {
        fader.Out(action);
    }

    public IEnumerator FadeOutWait()
    {
        return fader.OutWait();
    }

    public void ResumeGame()
    {
        // With a scenario still loaded, return to gameplay; otherwise fall back to the menu
        // through EndGame with a fade.
        if (GameState != null) {
            FadeOut(() => { Application.LoadLevel(SceneGameplay); });
        } else {
            EndGame();
        }
    }

    public void SaveSettings()
    {
        // These keys match the ones LoadSettings reads; SaveGame.Clear deletes them along with
        // every save.
        PlayerPrefs.SetString("settings_language", Language);
        PlayerPrefs.SetFloat("settings_volume", SoundVolume);
    }

    public void ShowResults()
    {
        FadeOut(() =>
        {
            Application.LoadLevel(SceneResults);
        });
    }

    public void StartGame(string directory)
    {
        // A second call while a scenario is active is ignored and the existing state is kept.
        if (GameState != null) {
            return;
        }

        GameState = GameState.Create();
        GameState.transform.parent = transform;

        if (GameState.LoadScenario(directory)) {
            FadeOut(() => { Application.LoadLevel(SceneGameplay); });
        } else {
            // On a failed load EndGame destroys the state just created and returns to the menu.
            EndGame();
        }
    }

    protected override void Awake()
    {
        base.Awake();

        guiTranslation = Resources.Load<GuiTranslation>("Gui/translations");
        // The lookup has to be built before the GUI receives the table, because GetString only
        // consults the lookup.
        guiTranslation.Initialize();


        Gui = Gui.Create();
        Gui.GuiTranslation = guiTranslation;
        Gui.transform.parent = transform;

        Gui.transform.SetLocalPositionY(4000);
        Gui.transform.SetLocalPositionZ(1000);

        GuiSpriteSheet = EngineLoader.LoadGuiSpriteSheet();
        InstructionsSpriteSheet = EngineLoader.LoadInstructionSpriteSheet();
        FontNormal = new SpriteFont("Fonts/ubuntu");

        // Screen fader
        var background = Gui.Window.CreateSprite(true, GuiSpriteSheet, "white");
        background.name = "ScreenFader";
        background.Color = Color.black;
        // Relative bounds from 0 to 1 stretch the black sprite over the whole window.
        background.RelativeBounds = Rect.MinMaxRect(0, 0, 1, 1);
        background.Z = -2;
        // The fader is assigned only here, so the Fade methods and EndGame depend on Awake having
        // run first.
        fader = background.gameObject.AddComponent<FaderScript>();

        var input = MonoSingleton<InputManager>.Create();
        input.transform.parent = transform;
        
        // Runs last because setting Language calls Gui.Localize, which needs the Gui created
        // above.
        LoadSettings();
    }

    private void LoadSettings()
    {
        // Missing keys leave the field defaults, "en" and full volume, untouched.
        if (PlayerPrefs.HasKey("settings_language")) {
            Language = PlayerPrefs.GetString("settings_language");
        }

        if (PlayerPrefs.HasKey("settings_volume")) {
            SoundVolume = PlayerPrefs.GetFloat("settings_volume");
        }
    }
}
