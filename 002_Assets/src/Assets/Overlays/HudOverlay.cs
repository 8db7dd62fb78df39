/*
 * Builds the gameplay top bar: inventory and journal buttons, a progress caption and bar, the
 * scenario name, and info and pause buttons, all placed as fractions of the top 10% of the
 * container. Create must be used so Initialize stores the GameManager before Start, which reads
 * game state for the name and the starting progress. The inventory, journal and pause taps clear
 * game.IsInteractive and then open that screen. The info tap builds an instruction box.
 * SetProgress keeps the stored progress from going down and mirrors it to the bar once it exists.
 */
using Obrerix.Model;
using UnityEngine;

public class HudOverlay : Overlay
{
    private bool animating;
    private GameManager game;
    private GuiProgressBar progressBar;
    private GuiInstructionBox instructionBox;
    private string[] instructionsText;
    
    /// <summary>
    /// Write-only. The instruction box also uses it through the callback passed in the info tap
    /// handler.
    /// </summary>
    public bool Visible
    {
        set { Container.Visible = value; }
    }

    public static HudOverlay Create(GuiContainer parent, GameManager manager)
    {
        var overlay = Create<HudOverlay>(parent, "Hud");
        overlay.Initialize(manager);

        return overlay;
    }

    /// <summary>
    /// Progress only ratchets upward. Example: stored 0.4 and SetProgress(0.3) leave 0.4, and the
    /// bar still shows 0.4.
    /// </summary>
    public void SetProgress(float value)
    {
        if (value > game.State.Dynamic.Progress)
            game.State.Dynamic.Progress = value;

        // The bar is null before Start runs. Start then reads the stored progress itself.
        if (progressBar != null)
            progressBar.Value = game.State.Dynamic.Progress;
    }

    /// <summary>
    /// Horizontal segments across the top 10%: 0–0.15 inventory, 0.15–0.3 journal, 0.3–0.7
    /// progress, 0.7–0.85 scenario name, 0.85–1 info and pause. Two-pixel padding between segments
    /// leaves visible gaps.
    /// </summary>
    public void Start()
    {
        var lineWidth = Container.PixelToAbsolute(2);

        var clsBckg = Container.CreateButton(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "barraTopo", "fundobtnTopo");
        // new Rect takes x, y, width and height, so (0, 0, 0.15, 0.1) spans the same area as
        // MinMaxRect(0, 0, 0.15, 0.1).
        clsBckg.Bounds = BoundsHelper.Padding(clsBckg.RelativeToAbsolute(new Rect(0,0,0.15f,0.1f)), 0, lineWidth, 0, 0);

        var cljBckg = Container.CreateButton(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "barraTopo", "fundobtnTopo");
        cljBckg.Bounds = BoundsHelper.Padding(cljBckg.RelativeToAbsolute(Rect.MinMaxRect(0.15f, 0, 0.3f, 0.1f)), lineWidth, 0);

        var titBckg = Container.CreateSprite(false, MonoSingleton<Global>.Instance.GuiSpriteSheet, "barraTopo");
        titBckg.Bounds = BoundsHelper.Padding(titBckg.RelativeToAbsolute(Rect.MinMaxRect(0.3f, 0, 0.70000005f, 0.1f)), lineWidth, 0);

        var opbBckg = Container.CreateSprite(false, MonoSingleton<Global>.Instance.GuiSpriteSheet, "barraTopo");
        // Width 0.15 from x 0.85 makes the rightmost segment reach 1.
        opbBckg.Bounds = BoundsHelper.Padding(opbBckg.RelativeToAbsolute(new Rect(0.85f, 0, 0.15f, 0.1f)), lineWidth, 0, 0, 0);
        
        var optBckg = Container.CreateSprite(false, MonoSingleton<Global>.Instance.GuiSpriteSheet, "barraTopo");
        optBckg.Bounds = BoundsHelper.Padding(optBckg.RelativeToAbsolute(new Rect(0.70000005f, 0, 0.15f, 0.1f)), lineWidth, 0);

        // A full-width shadow placed just below the bar's bottom edge.
        var shdBckg = Container.CreateSprite(false, MonoSingleton<Global>.Instance.GuiSpriteSheet, "sombraBarraTopo");
        shdBckg.X = 0;
        shdBckg.Y = opbBckg.Bounds.yMax;
        shdBckg.Width = shdBckg.RelativeToAbsolute(new Vector2(1, 0)).x;

        var inventoryBtn = Container.CreateSprite(false, MonoSingleton<Global>.Instance.GuiSpriteSheet, "menuInventory");
        // The icons fit into the 0.025–0.075 band over their segment. The taps land on the
        // background buttons underneath, wired below.
        inventoryBtn.Bounds = BoundsHelper.Fit(inventoryBtn.RelativeToAbsolute(Rect.MinMaxRect(clsBckg.RelativeBounds.x, 0.025f, clsBckg.RelativeBounds.xMax, 0.075f)), inventoryBtn.OriginalSize, FitType.FitHeightCenter, 1f);
        inventoryBtn.Z = -0.1f;
        inventoryBtn.Localizable = true;

        var journalBtn = Container.CreateSprite(false, MonoSingleton<Global>.Instance.GuiSpriteSheet, "menuJournal");
        journalBtn.Bounds = BoundsHelper.Fit(journalBtn.RelativeToAbsolute(Rect.MinMaxRect(cljBckg.RelativeBounds.x, 0.025f, cljBckg.RelativeBounds.xMax, 0.075f)), journalBtn.OriginalSize, FitType.FitHeightCenter, 1f);
        journalBtn.Z = -0.1f;
        journalBtn.Localizable = true;

        clsBckg.TouchTap += OnInventoryButtonOnTouchRelease;
        cljBckg.TouchTap += OnJournalButtonOnTouchRelease;

        var pauseBtn = Container.CreateButton(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "btnPause", "btnPauseHit");
        // Pause fills the right half of the rightmost segment, and info fills the left half.
        pauseBtn.Bounds = BoundsHelper.Fit(pauseBtn.RelativeToAbsolute(Rect.MinMaxRect((opbBckg.RelativeBounds.x + opbBckg.RelativeBounds.xMax)/2, 0.025f, opbBckg.RelativeBounds.xMax, 0.075f)), pauseBtn.OriginalSize, FitType.FitHeightCenter, 1f);
        pauseBtn.Z = -0.1f;
        pauseBtn.TouchTap += OnPauseButtonOnTouchRelease;

        var infoBtn = Container.CreateButton(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "iconInfo", "iconInfoHit");
        infoBtn.Bounds = BoundsHelper.Fit(infoBtn.RelativeToAbsolute(Rect.MinMaxRect(opbBckg.RelativeBounds.x, 0.025f, (opbBckg.RelativeBounds.x + opbBckg.RelativeBounds.xMax)/2, 0.075f)), infoBtn.OriginalSize, FitType.FitHeightCenter, 1f);
        infoBtn.Z = -0.1f;
        infoBtn.Color = new Color(1, 1, 1, 1);

        // Images and texts pair by position, five of each.
        var instructionImages = new[] {"helpimage1", "helpimage2", "helpimage3", "helpimage4", "helpimage5"};
        instructionsText = new[] 
        { 
            "Drag the screen to navigate the scenario when available.",
            "Tap on elements and characters to interact.", 
            "When prompted choose a dialog option.",
            "If you get lost or stuck somewhere remember to check your Journal.",
            "The Inventory will keep any interesting object you might receive during gameplay.",
        };
        // Each tap creates a new instruction box with the callback that sets the HUD's Visible.
        infoBtn.TouchTap += () => 
        {
            instructionBox = Container.CreateInstructionBox(MonoSingleton<Global>.Instance.InstructionsSpriteSheet, instructionImages, instructionsText, x => Visible = x, -2);
            instructionBox.Localizable = true;
        };
        infoBtn.Localizable = true;

        var label = Container.CreateLabel(false, MonoSingleton<Global>.Instance.FontNormal);
        label.Bounds = BoundsHelper.Padding(optBckg.Bounds, 5);
        label.Color = new Color(1, 1, 1, 0.75f);
        label.FontSize = label.Height/3*0.8f;
        label.WordWrap = true;
        label.Text = ((EntityModel)game.State.Static.ScenarioData).NameOrId;
        label.Localizable = true;
        label.HorizontalAlignment = HorizontalAlignment.Center;
        label.VerticalAlignment = VerticalAlignment.Middle;

        var titProgress = Container.CreateSprite(false, MonoSingleton<Global>.Instance.GuiSpriteSheet, "menuProgress");
        titProgress.name = "ProgressTitle";
        // The caption sits in the upper half of the progress segment, fitted to its height and
        // offset by 5% of that height.
        titProgress.Bounds = BoundsHelper.Translate(BoundsHelper.Fit(BoundsHelper.Padding(Rect.MinMaxRect(titBckg.X, titBckg.Y, titBckg.Bounds.xMax, titBckg.Bounds.yMax-(titBckg.Height/2)), 0, 0, titBckg.Height*0.15f, titBckg.Height*0.1f), titProgress.OriginalSize, FitType.FitHeightCenter, 1f), 0, titBckg.Height*0.05f);
        titProgress.Z = -1;
        titProgress.Localizable = true;

        progressBar = Container.CreateProgressBar(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "menuBarEndOff", "menuBarEndOn", "menuBarMiddleOff", "menuBarMiddleOn", "menuBarProgressEnd");
        progressBar.name = "Progress";
        // The bar sits in the lower half of the same segment, with 35 of padding on the sides, and
        // is offset by 5% of the segment height in the opposite direction.
        progressBar.Bounds = BoundsHelper.Translate(BoundsHelper.Padding(Rect.MinMaxRect(titBckg.X, titBckg.Y+(titBckg.Height/2), titBckg.Bounds.xMax, titBckg.Bounds.yMax), 35, 35, titBckg.Height*0.2f, titBckg.Height*0.2f), 0, -titBckg.Height*0.05f);
        progressBar.Value = game.State.Dynamic.Progress;
    }

    private void Initialize(GameManager gameManager)
    {
        game = gameManager;
    }

    /// <summary>
    /// Interaction is switched off before the screen opens. Pause and journal follow the same
    /// order.
    /// </summary>
    private void OnInventoryButtonOnTouchRelease()
    {
        game.IsInteractive = false;
        game.Inventory.Open();
    }

    private void OnJournalButtonOnTouchRelease()
    {
        game.IsInteractive = false;
        game.Journal.Open();
    }

    private void OnPauseButtonOnTouchRelease()
    {
        game.IsInteractive = false;
        game.Pause.Open();
    }
}
