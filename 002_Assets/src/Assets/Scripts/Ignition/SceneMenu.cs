/*
 * Builds and drives the main menu screen. Start creates one root container holding the background,
 * speech overlay, the five menus and the top bar, and wires their events to coroutines. Each
 * navigation runs through AnimateToState: it animates the current menu out, switches visibility
 * with SetState, then animates the target in, pushing the state it left onto a stack that
 * AnimateBack pops. The shared animating flag drops any transition requested while another is
 * running instead of queueing it. Update forwards per-frame updates to the two scrolling menus and
 * maps Escape to quit or back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Obrerix;

public class SceneMenu : MonoBehaviour
{
    /// <summary>
    /// Set for the whole length of a transition coroutine; AnimateInitial, AnimateToState and
    /// AnimateBack all return at once while it is true.
    /// </summary>
    private bool animating;
    private GuiSprite background;
    private CreditsMenu creditsMenu;
    private SceneMenu.State currentState;
    private MainMenu mainMenu;
    private MinigamesMenu minigamesMenu;
    public MinigameIndex minigameIndex;
    private GuiContainer root;
    public ScenarioIndex scenarioIndex;
    private ScenarioMenu scenarioMenu;
    private SettingsMenu settingsMenu;
    private TopMenu topMenu;
    private SpeechOverlay speech;
    /// <summary>
    /// History of states left by forward navigation. AnimateBack pops it and calls AnimateToState
    /// with saveStack false, so going back never pushes.
    /// </summary>
    private readonly Stack<SceneMenu.State> stateStack = new Stack<SceneMenu.State>();

    /// <summary>
    /// Does nothing while animating or when the stack is empty, as on the main menu. Otherwise it
    /// pops the previous state and runs that transition inside this coroutine.
    /// </summary>
    private IEnumerator AnimateBack()
    {
        if (animating) {
            yield break;
        }
        if (this.stateStack.Count == 0) {
            yield break;
        }
        // Settings are written out when the user goes back from the settings menu.
        if (this.currentState == SceneMenu.State.Settings) {
            MonoSingleton<Global>.Instance.SaveSettings();
        }
        SceneMenu.State previous = this.stateStack.Pop();
        // Stepping the inner enumerator and yielding each value runs the whole transition inside
        // the coroutine the caller started.
        IEnumerator enumerator = this.AnimateToState(previous, false);
        while (enumerator.MoveNext()) {
            yield return enumerator.Current;
        }
    }

    /// <summary>
    /// Shows the main menu at once, then feeds a 0 to 1 progress to the main menu's intro animation
    /// and the top bar on each frame. Interpolator.Lerp gets 4 as its third argument here, against
    /// 0.75 for normal transitions.
    /// </summary>
    private IEnumerator AnimateInitial()
    {
        if (animating) {
            yield break;
        }
        animating = true;
        this.SetState(SceneMenu.State.Main);
        IEnumerator interpolator = Interpolator.Lerp(0f, 1f, 4f, true);
        while (interpolator.MoveNext()) {
            float progress = (float)interpolator.Current;
            this.mainMenu.AnimateInitial(progress);
            this.topMenu.Animate(progress);
            yield return null;
        }
        animating = false;
    }

    /// <summary>
    /// Two-phase transition. It returns early if the target is already current or another
    /// transition is running. Dragging is turned off on both scrolling menus until the new menu has
    /// fully appeared.
    /// </summary>
    private IEnumerator AnimateToState(SceneMenu.State state, bool saveStack = true)
    {
        if (this.currentState == state) {
            yield break;
        }
        if (animating) {
            yield break;
        }
        animating = true;
        this.scenarioMenu.draggable = false;
        this.minigamesMenu.draggable = false;
        if (saveStack) {
            this.stateStack.Push(this.currentState);
        }
        // Out phase: progress runs from 1 to 0 and is applied to the menu being left.
        IEnumerator interpolatorOut = Interpolator.Lerp(1f, 0f, 0.75f, true);
        while (interpolatorOut.MoveNext()) {
            float progress = (float)interpolatorOut.Current;
             switch (this.currentState)
            {
                case SceneMenu.State.Main:
                    this.mainMenu.Animate(progress);
                    break;

                case SceneMenu.State.Scenario:
                    this.scenarioMenu.Animate(progress);
                    break;

                case SceneMenu.State.Minigames:
                    this.minigamesMenu.Animate(progress);
                    break;

                case SceneMenu.State.Credits:
                    // Credits is deactivated on every frame of its out phase, then reactivated and
                    // set On in the in phase.
                    this.creditsMenu.gameObject.SetActive(false);
                    this.creditsMenu.Animate(progress);
                    break;

                case SceneMenu.State.Settings:
                    this.settingsMenu.Animate(progress);
                    break;
            }
            // Top bar buttons animate only for states that show them: back off Main, settings off
            // Settings, info off Credits. For example, from Settings to Main the back button fades
            // out, the settings button fades in, and the info button fades out and back in.
            if (this.currentState != SceneMenu.State.Main) {
                this.topMenu.AnimateBack(progress);
            }
            if (this.currentState != SceneMenu.State.Settings) {
                this.topMenu.AnimateSettingsButton(progress);
            }
            if (this.currentState != SceneMenu.State.Credits) {
                this.topMenu.AnimateInfoButton(progress);
            }
            yield return null;
        }
        // Visibility switches only between the phases, after the old menu has reached progress 0.
        this.SetState(state);
        // In phase: progress runs from 0 to 1 for the target state, using the same per-state cases
        // as the out phase.
        IEnumerator secondInterpolator = Interpolator.Lerp(0f, 1f, 0.75f, true);
        while (secondInterpolator.MoveNext()) {
            float progress = (float)secondInterpolator.Current;
            switch (state)
            {
                case SceneMenu.State.Main:
                    this.mainMenu.Animate(progress);
                    break;

                case SceneMenu.State.Scenario:
                    this.scenarioMenu.Animate(progress);
                    break;

                case SceneMenu.State.Minigames:
                    this.minigamesMenu.Animate(progress);
                    break;

                case SceneMenu.State.Credits:
                    this.creditsMenu.gameObject.SetActive(true);
                    this.creditsMenu.state = CreditsMenu.CreditsState.On;
                    this.creditsMenu.Animate(progress);
                    break;

                case SceneMenu.State.Settings:
                    this.settingsMenu.Animate(progress);
                    break;
            }
            if (state != SceneMenu.State.Main) {
                this.topMenu.AnimateBack(progress);
            }
            if (state != SceneMenu.State.Settings) {
                this.topMenu.AnimateSettingsButton(progress);
            }
            if (state != SceneMenu.State.Credits) {
                this.topMenu.AnimateInfoButton(progress);
            }
            yield return null;
        }
        // SetState has already made currentState the target, so only a scrolling menu that is now
        // showing gets dragging back.
        if (this.currentState == SceneMenu.State.Scenario) {
            this.scenarioMenu.draggable = true;
        }
        else if (this.currentState == SceneMenu.State.Minigames) {
            this.minigamesMenu.draggable = true;
        }
        animating = false;
    }

    /// <summary>
    /// Destroying the root game object removes the GUI built under it. The scroll menus are
    /// released separately. The null check makes a second call do nothing.
    /// </summary>
    private void OnDestroy()
    {
        if (null != this.root) {
            UnityEngine.Object.Destroy(this.root.gameObject);
            this.root = null;
            this.scenarioMenu.Dispose();
            this.minigamesMenu.OnDestroy();
        }
    }

    /// <summary>
    /// Instant switch with no animation. It resets the scroll position and turns off dragging on
    /// both scrolling menus, hides all five menus and shows only the one for the state.
    /// AnimateToState turns dragging back on later.
    /// </summary>
    private void SetState(SceneMenu.State state)
    {
        this.currentState = state;
        this.minigamesMenu.draggable = false;
        this.minigamesMenu.ResetPosition();
        this.scenarioMenu.draggable = false;
        this.scenarioMenu.ResetPosition();
        this.mainMenu.Visible = false;
        this.scenarioMenu.Visible = false;
        this.minigamesMenu.Visible = false;
        this.settingsMenu.Visible = false;
        this.creditsMenu.Visible = false;
        switch (state)
        {
            case SceneMenu.State.Main:
                this.mainMenu.Visible = true;
                break;

            case SceneMenu.State.Scenario:
                this.scenarioMenu.Visible = true;
                break;

            case SceneMenu.State.Minigames:
                this.minigamesMenu.Visible = true;
                break;

            case SceneMenu.State.Credits:
                this.creditsMenu.Visible = true;
                break;

            case SceneMenu.State.Settings:
                this.settingsMenu.Visible = true;
                break;
        }
    }

    /// <summary>
    /// Order matters: the root container must exist before anything that attaches to it, and every
    /// menu must exist before SetState runs inside AnimateInitial.
    /// </summary>
    private void Start()
    {
        this.root = MonoSingleton<Global>.Instance.Gui.Window.CreateContainer();
        this.root.name = "MainInterface";
        this.root.Z = 1f;

        this.speech = SpeechOverlay.Create(this.root);

        this.background = this.root.CreateSprite(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "background");
        // Fill with the full 0..1 window rect stretches the background over the whole window.
        this.background.Bounds = BoundsHelper.Fit(this.background.RelativeToAbsolute(Rect.MinMaxRect(0f, 0f, 1f, 1f)), this.background.OriginalSize, FitType.Fill, 1f);
        this.background.Z = 2.5f;
        this.mainMenu = new MainMenu(this.root);
        this.mainMenu.Scenario += () => this.StartCoroutine(this.AnimateToState(SceneMenu.State.Scenario, true));
        this.mainMenu.Minigames += () => this.StartCoroutine(this.AnimateToState(SceneMenu.State.Minigames, true));
        this.scenarioMenu = new ScenarioMenu(this.root, this.scenarioIndex.Scenarios);
        this.scenarioMenu.ChooseScenario += this.scenarioMenu_ChooseScenario;
        this.scenarioMenu.ShowScenarioDescription += this.scenarioMenu_ShowScenarioDescription;
        // CreditsMenu is a component, so it goes onto a new GameObject instead of being built with
        // new like the other menus.
        var objCredits = new GameObject();
        objCredits.AddComponent<CreditsMenu>();
        this.creditsMenu = objCredits.GetComponent<CreditsMenu>();
        this.creditsMenu.name = "CreditsMenuObject";
        this.creditsMenu.Initialize(this.root);
        this.settingsMenu = new SettingsMenu(this.root);
        this.minigamesMenu = new MinigamesMenu(this.root, this.minigameIndex.Minigames);
        this.minigamesMenu.ChooseMinigame += this.minigamesMenu_ChooseMinigame;
        this.topMenu = new TopMenu(this.root);
        this.topMenu.Back += () => this.StartCoroutine(this.AnimateBack());
        // Credits is set On here, and AnimateToState sets it again in its in phase.
        this.topMenu.Credits += delegate {
            this.creditsMenu.state = CreditsMenu.CreditsState.On;
            this.StartCoroutine(this.AnimateToState(SceneMenu.State.Credits, true));
        };
        this.topMenu.Settings += () => this.StartCoroutine(this.AnimateToState(SceneMenu.State.Settings, true));
        // Assigning Language its own value runs the property's setter again.
        MonoSingleton<Global>.Instance.Language = MonoSingleton<Global>.Instance.Language;
        MonoSingleton<Global>.Instance.FadeInInstant();
        this.StartCoroutine(this.AnimateInitial());
        // Asks Unity to free assets that nothing references anymore.
        Resources.UnloadUnusedAssets();
    }

    private void Update()
    {
        // Unity reports the Android back key as Escape, so on Android it steps back one menu. On
        // other platforms it quits. The return skips the menu updates for that frame.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (Application.platform != RuntimePlatform.Android) {
                Application.Quit();
            }
            else {
                this.StartCoroutine(this.AnimateBack());
            }
            return;
        }

        this.scenarioMenu.Update();
        this.minigamesMenu.Update();
    }

    /// <summary>
    /// Any index outside the minigame list, including any index when the list is empty, is ignored.
    /// A valid one starts the minigame by its Id.
    /// </summary>
    private void minigamesMenu_ChooseMinigame(int index)
    {
        if (this.minigameIndex.Minigames.Count == 0) {
            return;
        }
        if ((index < 0) || (index >= this.minigameIndex.Minigames.Count)) {
            return;
        }
        Minigames.StartMinigame(minigameIndex.Minigames[index].Id);
    }

    /// <summary>
    /// Out-of-range indices are ignored. The screen fades out first, and the game starts with the
    /// scenario's Path in the fade-out callback, through the captured index.
    /// </summary>
    private void scenarioMenu_ChooseScenario(int index)
    {
        if (this.scenarioIndex.Scenarios.Count == 0) {
            return;
        }
        if ((index < 0) || (index >= this.scenarioIndex.Scenarios.Count)) {
            return;
        }
        MonoSingleton<Global>.Instance.FadeOut(() => MonoSingleton<Global>.Instance.StartGame(this.scenarioIndex.Scenarios[index].Path));
    }

    /// <summary>
    /// Has the narrator speak the chosen scenario's localized description on the speech overlay.
    /// Out-of-range indices are ignored.
    /// </summary>
    private void scenarioMenu_ShowScenarioDescription(int index)
    {
        if (this.scenarioIndex.Scenarios.Count == 0) {
            return;
        }
        if ((index < 0) || (index >= this.scenarioIndex.Scenarios.Count)) {
            return;
        }
        this.speech.SetSpeaker(AvatarType.Narrator, null, null, true);
        this.StartCoroutine(this.speech.Speak(scenarioIndex.Scenarios[index].Description.GetLocalizedString()));
    }

    /// <summary>
    /// Menu screens; these are the values kept in stateStack.
    /// </summary>
    private enum State
    {
        Main,
        Scenario,
        Minigames,
        Credits,
        Settings
    }
}
