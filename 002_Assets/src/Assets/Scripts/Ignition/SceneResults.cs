/*
 * Results screen after a game. Start builds three panels side by side inside a scroller container:
 * the overall percentage, a graph and legend per challenge, and a graph and legend per tag, plus a
 * page counter, an exit button and share buttons. Scores come from the current game state, or from
 * MockScores when there is none. A SwipeController with three items of pageWidth drives the
 * paging. Update turns its currentValue into the scroller's X offset and the counter's page, and
 * tapping the counter sets the swipe target. Exit fades in a covering layer and then ends the
 * game; once that layer is visible, Update stops paging.
 */
using Obrerix.Model;
using JetBrains.Annotations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Obrerix;

public class SceneResults : MonoBehaviour
{
    /// <summary>
    /// Blocks a second AnimateEnd and ignores exit taps while the fade runs.
    /// </summary>
    private bool animating;
    private GuiCounter counter;
    private GuiSprite fadeLayer;
    private GuiLabel labelTotal;
    /// <summary>
    /// Panel width plus a 50 gap. It is the offset between panel left edges and the swipe item
    /// width.
    /// </summary>
    private float pageWidth;
    private GuiContainer root;
    private GuiContainer scroller;
    private SwipeController swipe;
    private GuiButton twitter;
    /// <summary>
    /// Ten colors used by both graph corner dots and legend bullets at index i % 10, so both follow
    /// the same order. After ten entries the colors repeat.
    /// </summary>
    private static readonly Color32[] Colors = new Color32[] { new Color32(178, 202, 0x2b, 0xff), new Color32(0xe5, 130, 0x17, 0xff), new Color32(20, 0x42, 0xed, 0xff), new Color32(0x98, 60, 0xd8, 0xff), new Color32(0xd3, 0x2e, 2, 0xff), new Color32(0xff, 0xf6, 10, 0xff), new Color32(0x6d, 0x3a, 0x11, 0xff), new Color32(0x23, 0x62, 0x2c, 0xff), new Color32(0x20, 0xbc, 0xb7, 0xff), new Color32(0xfd, 0x65, 0xf1, 0xff) };

    /// <summary>
    /// Builds a scenario with nine challenges, Challenge1 to Challenge9, each with two tags: odd
    /// numbers get Odd and Odd2, multiples of 4 get Another and Another2, and other even numbers
    /// get Even and Even2. For example, 6 gives Even and Even2. Fixed scores between 0 and 1 are
    /// then set.
    /// </summary>
    [UsedImplicitly]
    private static Scores MockScores()
    {
        var scenario = ScenarioModel.Create();
        for (int i = 1; i <= 9; i++) {
            var challenge = ChallengeModel.Create(scenario);
            challenge.Id = "Challenge" + i;
            challenge.Name = "Challenge With Long Name " + i;
            challenge.Tags.Add(i % 2 == 0 ? (i % 4 == 0 ? "Another" : "Even") : "Odd");
            challenge.Tags.Add(i % 2 == 0 ? (i % 4 == 0 ? "Another2" : "Even2") : "Odd2");
        }
        var scores = new Scores(scenario);
        scores.SetScore("Challenge1", 0.2f);
        scores.SetScore("Challenge2", 0.4f);
        scores.SetScore("Challenge3", 0.5f);
        scores.SetScore("Challenge4", 0.0f);
        scores.SetScore("Challenge5", 1.0f);
        scores.SetScore("Challenge6", 0.0f);
        scores.SetScore("Challenge7", 0.5f);
        scores.SetScore("Challenge8", 0.0f);
        scores.SetScore("Challenge9", 1.0f);
        return scores;
    }

    /// <summary>
    /// Scales a 0..1 score to a rounded whole percent; 0.456 gives "46%".
    /// </summary>
    private static string ToPercent(float value)
    {
        return Mathf.RoundToInt(value * 100f) + "%";
    }

    /// <summary>
    /// Makes the fade layer visible and raises its alpha from 0 to 1 before ending the game. Once
    /// the layer is visible, Update also stops paging.
    /// </summary>
    private IEnumerator AnimateEnd()
    {
        if (animating) {
            yield break;
        }
        animating = true;
        this.fadeLayer.Visible = true;
        IEnumerator interpolator = Interpolator.Lerp(0f, 1f, 1f, true);
        while (interpolator.MoveNext()) {
            float progress = (float)interpolator.Current;
            this.fadeLayer.Alpha = Mathf.Lerp(0f, 1f, progress);
            yield return null;
        }
        Global.Instance.EndGame(false);
        animating = false;
    }

    /// <summary>
    /// A tap on a page dot sets the swipe target; Update then moves the scroller toward it.
    /// </summary>
    private void CounterNavigateTo(int index)
    {
        this.swipe.SetTarget(index);
    }

    /// <summary>
    /// With fewer than three values, no graph or dots are drawn, but the legend is still built. The
    /// graph goes into the scroller so it pages with its panel. Each corner gets a dot 30 across
    /// (radius 15) colored in legend order, and each inner corner gets a smaller spot at Z -0.1.
    /// </summary>
    private void CreateGraph(Rect bounds, IList<float> data)
    {
        if (data.Count < 3) {
            return;
        }
        var graph = GuiNarutoGraph.Create(this.root.Gui, data);
        this.scroller.Add(graph);
        graph.Bounds = BoundsHelper.PaddingRelative(bounds, 0.05f);
        int i = 0;
        foreach (var corner in graph.Corners) {
            float radius = 15f;
            var sprite = this.scroller.CreateSprite(false, Global.Instance.GuiSpriteSheet, "roundColor");
            sprite.Bounds = new Rect(corner.x - radius, corner.y - radius, radius * 2f, radius * 2f);
            sprite.Color = Colors[i % Colors.Length];
            i++;
        }
        foreach (var innerCorner in graph.InnerCorners) {
            float spotRadius = 7.5f;
            var spot = this.scroller.CreateSprite(false, Global.Instance.GuiSpriteSheet, "spotResultTag");
            spot.Bounds = new Rect(innerCorner.x - spotRadius, innerCorner.y - spotRadius, spotRadius * 2f, spotRadius * 2f);
            spot.Z = -0.1f;
        }
    }

    /// <summary>
    /// Each entry takes row i of a one-column, nine-row split of the bounds. A square bullet is
    /// fitted to the full row height at the left, and the label fills the rest, padded by 5, with a
    /// font at 70% of the label height.
    /// </summary>
    private void CreateLegends(Rect bounds, List<string> data)
    {
        for (int i = 0; i < data.Count; i++) {
            var rectRelative = BoundsHelper.Cell(bounds, 1, 9, i);
            var rectBullet = BoundsHelper.Fit(rectRelative, Vector2.one, FitType.FitHeightLeft);
            rectRelative = Rect.MinMaxRect(rectBullet.xMax, rectRelative.y, rectRelative.xMax, rectRelative.yMax);

            var label = this.scroller.CreateLabel(false, Global.Instance.FontNormal);
            label.Bounds = BoundsHelper.Padding(rectRelative, 5f);
            label.FontSize = label.Height * 0.7f;
            label.Color = Color.white;
            label.VerticalAlignment = VerticalAlignment.Middle;
            label.Text = data[i];

            var bullet = this.scroller.CreateSprite(false, Global.Instance.GuiSpriteSheet, "roundColor");
            bullet.Bounds = BoundsHelper.Padding(rectBullet, 10f);
            bullet.Color = Colors[i % Colors.Length];
        }
    }

    /// <summary>
    /// Four share buttons 0.0625 wide start at x 0.375, so they span 0.375 to 0.625, each fitted to
    /// the bottom of its column. Each opens a share page with Application.OpenURL.
    /// </summary>
    private void CreateSocial()
    {
        var socialContainer = this.root.CreateContainer();
        this.twitter = socialContainer.CreateButton(true, Global.Instance.GuiSpriteSheet, "btnTwitter", "btnTwitterHit");
        this.twitter.Bounds = BoundsHelper.Fit(this.twitter.RelativeToAbsolute(new Rect(0.375f, 0f, 0.0625f, 0.98f)), this.twitter.OriginalSize, FitType.FitWidthBottom);
        var facebook = socialContainer.CreateButton(true, Global.Instance.GuiSpriteSheet, "btnFacebook", "btnFacebookHit");
        facebook.Bounds = BoundsHelper.Fit(facebook.RelativeToAbsolute(new Rect(0.4375f, 0f, 0.0625f, 0.98f)), facebook.OriginalSize, FitType.FitWidthBottom);
        var google = socialContainer.CreateButton(true, Global.Instance.GuiSpriteSheet, "btnGoogle+", "btnGoogle+Hit");
        google.Bounds = BoundsHelper.Fit(google.RelativeToAbsolute(new Rect(0.5f, 0f, 0.0625f, 0.98f)), google.OriginalSize, FitType.FitWidthBottom);
        var linkedin = socialContainer.CreateButton(true, Global.Instance.GuiSpriteSheet, "btnLinkedin", "btnLinkedinHit");
        linkedin.Bounds = BoundsHelper.Fit(linkedin.RelativeToAbsolute(new Rect(0.5625f, 0f, 0.0625f, 0.98f)), linkedin.OriginalSize, FitType.FitWidthBottom);

        this.twitter.TouchTap += () => Application.OpenURL("https://twitter.com/home?status=The%20Globall%20Manager%20game%20makes%20you%20learn%20business%20and%20language%20skills!%20(iOS/Android/Desktop/Web)%20%23seriousgames%20%23gbl%20http://seriousgame.example/");
        facebook.TouchTap += () => Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=https://www.facebook.com/pages/Sample-Project/100000000000001");
        google.TouchTap += () => Application.OpenURL("https://plus.google.com/share?url=http://seriousgame.example/");
        linkedin.TouchTap += () => Application.OpenURL("https://www.linkedin.com/shareArticle?mini=true&url=http://seriousgame.example&title=Globall%20Manager%20Serious%20Game&summary=The%20Globall%20Manager%20game%20makes%20you%20learn%20business%20and%20language%20skills!%20(iOS/Android/Desktop/Web)&source=");

        // The share title uses the same 0.375 to 0.625 span, and its region stops 0.02 short of
        // the twitter button's relative y.
        var titleShare = this.root.CreateSprite(false, Global.Instance.GuiSpriteSheet, "titleShare");
        titleShare.Bounds = BoundsHelper.Fit(titleShare.RelativeToAbsolute(Rect.MinMaxRect(0.375f, 0f, 0.625f, this.twitter.RelativeBounds.y - 0.02f)), titleShare.OriginalSize, FitType.FitWidthBottom);
    }

    /// <summary>
    /// Destroys the root, which also takes the GUI built under it, then disposes the swipe
    /// controller.
    /// </summary>
    private void OnDestroy()
    {
        if (null != this.root) {
            UnityEngine.Object.Destroy(this.root.gameObject);
            this.root = null;
        }
        this.swipe.Dispose();
    }

    private void OnExitOnTouchTap()
    {
        if (animating) {
            return;
        }
        this.StartCoroutine(this.AnimateEnd());
    }

    /// <summary>
    /// Global.Create runs before any Global.Instance lookup below. The GUI comes from the Gui found
    /// in the scene, unlike the menu, which uses Global.Instance.Gui.
    /// </summary>
    private void Start()
    {
        Global.Create();

        // Hack GUI from menu
        var gui = FindObjectOfType(typeof(Gui)) as Gui;
        this.root = gui.Window.CreateContainer();
        this.root.name = "MainInterface";
        this.root.Z = 1f;

        var scores = Global.Instance.GameState != null ? Global.Instance.GameState.Dynamic.Scores : MockScores();

        var background = this.root.CreateSprite(true, Global.Instance.GuiSpriteSheet, "background");
        background.Bounds = BoundsHelper.Fit(background.RelativeToAbsolute(Rect.MinMaxRect(0f, 0f, 1f, 1f)), background.OriginalSize, FitType.Fill);
        background.Z = 2.5f;

        // Full-window copy of the background at Z -2.5, opposite the background's 2.5. It starts
        // hidden at alpha 0 until AnimateEnd.
        this.fadeLayer = this.root.CreateSprite(true, Global.Instance.GuiSpriteSheet, "background");
        this.fadeLayer.Bounds = BoundsHelper.Fit(this.fadeLayer.RelativeToAbsolute(Rect.MinMaxRect(0f, 0f, 1f, 1f)), this.fadeLayer.OriginalSize, FitType.Fill);
        this.fadeLayer.Z = -2.5f;
        this.fadeLayer.Alpha = 0f;
        this.fadeLayer.Visible = false;

        // Holds all panel content so that moving its X pages the panels. Exit, counter and share
        // buttons sit on root and stay fixed.
        this.scroller = this.root.CreateContainer();
        this.scroller.name = "Scroller";

        // Fraction of each panel kept for its title strip. Calls with 1 - titleHeight size the
        // title, and calls with titleHeight size the body below it.
        const float titleHeight = 0.168f;

        // PANEL 1
        var pageContainer1 = this.scroller.CreateSprite(false, Global.Instance.GuiSpriteSheet, "ResultPanel");
        // First panel spans 0.1 to 0.9 across and 0.05 to 0.75 down the window. The other panels
        // copy its bounds, shifted by pageWidth.
        pageContainer1.Bounds = pageContainer1.RelativeToAbsolute(Rect.MinMaxRect(0.1f, 0.05f, 0.9f, 0.75f));
        pageContainer1.Color = Color.white;
        pageContainer1.Z = 1f;

        var title = this.scroller.CreateLabel(false, Global.Instance.FontNormal);
        title.Bounds = BoundsHelper.Padding(BoundsHelper.PaddingRelative(pageContainer1.Bounds, 0f, 0f, 0f, 1f - titleHeight), 20f);
        title.FontSize = title.Height / 1.2f;
        title.VerticalAlignment = VerticalAlignment.Middle;
        title.HorizontalAlignment = HorizontalAlignment.Center;
        title.Color = Color.white;
        title.Text = "Results";

        var pageTotal = this.scroller.CreateSprite(false, Global.Instance.GuiSpriteSheet, "OverallResult");
        // Overall badge fitted with BestFit inside the panel body padded by 50.
        pageTotal.Bounds = BoundsHelper.Fit(BoundsHelper.Padding(BoundsHelper.PaddingRelative(pageContainer1.Bounds, 0f, 0f, titleHeight, 0f), 50f), pageTotal.OriginalSize, FitType.BestFit);
        pageTotal.Z = -0.1f;
    
        this.labelTotal = this.scroller.CreateLabel(false, Global.Instance.FontNormal);
        // Zero padding gives the label the badge's bounds. Its font is a third of that height, and
        // Z -0.2 puts it in front of the badge at -0.1.
        this.labelTotal.Bounds = BoundsHelper.PaddingRelative(pageTotal.Bounds, 0f, 0f, 0f, 0f);
        this.labelTotal.VerticalAlignment = VerticalAlignment.Middle;
        this.labelTotal.HorizontalAlignment = HorizontalAlignment.Center;
        this.labelTotal.FontSize = this.labelTotal.Height / 3f;
        this.labelTotal.Color = Color.white;
        this.labelTotal.Text = ToPercent(scores.GetScoreTotal());
        this.labelTotal.Z = -0.2f;

        // For example, an 800-wide panel gives 850, so panels 2 and 3 start 850 and 1700 to the
        // right.
        this.pageWidth = pageContainer1.Width + 50f;
        
        // PANEL 2
        var pageContainer2 = this.scroller.CreateSprite(false, Global.Instance.GuiSpriteSheet, "ResultPanel");
        pageContainer2.Bounds = BoundsHelper.Translate(pageContainer1.Bounds, this.pageWidth, 0f);
        pageContainer2.Color = Color.white;
        pageContainer2.Z = 1f;

        var title2 = this.scroller.CreateLabel(false, Global.Instance.FontNormal);
        title2.Bounds = BoundsHelper.Padding(BoundsHelper.PaddingRelative(pageContainer2.Bounds, 0f, 0f, 0f, 1f - titleHeight), 20f);
        title2.FontSize = title2.Height / 1.2f;
        title2.VerticalAlignment = VerticalAlignment.Middle;
        title2.HorizontalAlignment = HorizontalAlignment.Center;
        title2.Color = Color.white;
        title2.Text = "Challenges";

        // One score per challenge in GetChallenges order. The legend below uses the same order, so
        // entry i, value i and color i line up. Legend text is the name or id with a percent, such
        // as "Challenge1 (20%)".
        CreateGraph(BoundsHelper.Padding(BoundsHelper.Cells(BoundsHelper.PaddingRelative(pageContainer2.Bounds, 0f, 0f, titleHeight, 0f), 5, 1, 0, 2), 50f), scores.GetChallenges().Select(c => scores.GetScoreChallenge(c.Id)).ToList());
        CreateLegends(BoundsHelper.Padding(BoundsHelper.Cells(BoundsHelper.PaddingRelative(pageContainer2.Bounds, 0f, 0f, titleHeight, 0f), 5, 1, 2, 3), 50f), scores.GetChallenges().Select(c => c.NameOrId + " (" + ToPercent(scores.GetScoreChallenge(c.Id)) + ")").ToList());
        
        // PANEL 3
        var pageContainer3 = this.scroller.CreateSprite(false, Global.Instance.GuiSpriteSheet, "ResultPanel");
        pageContainer3.Bounds = BoundsHelper.Translate(pageContainer2.Bounds, this.pageWidth, 0f);
        pageContainer3.Color = Color.white;
        pageContainer3.Z = 1f;

        var title3 = this.scroller.CreateLabel(false, Global.Instance.FontNormal);
        title3.Bounds = BoundsHelper.Padding(BoundsHelper.PaddingRelative(pageContainer3.Bounds, 0f, 0f, 0f, 1f - titleHeight), 20f);
        title3.FontSize = title3.Height / 1.2f;
        title3.VerticalAlignment = VerticalAlignment.Middle;
        title3.HorizontalAlignment = HorizontalAlignment.Center;
        title3.Color = Color.white;
        title3.Text = "Categories";

        // Same layout as the challenges panel, with one score and legend entry per tag from
        // GetTags.
        CreateGraph(BoundsHelper.Padding(BoundsHelper.Cells(BoundsHelper.PaddingRelative(pageContainer3.Bounds, 0f, 0f, titleHeight, 0f), 5, 1, 0, 2), 50f), scores.GetTags().Select(c => scores.GetScoreTag(c)).ToList());
        CreateLegends(BoundsHelper.Padding(BoundsHelper.Cells(BoundsHelper.PaddingRelative(pageContainer3.Bounds, 0f, 0f, titleHeight, 0f), 5, 1, 2, 3), 50f), scores.GetTags().Select(t => t + " (" + ToPercent(scores.GetScoreTag(t)) + ")").ToList());

        var exit = this.root.CreateButton(true, Global.Instance.GuiSpriteSheet, "btnExit", "btnExitHit");
        // Exit is fitted to the bottom right of the window padded by 50. Its Bottom is aligned
        // with the share buttons after CreateSocial.
        exit.Bounds = BoundsHelper.Fit(BoundsHelper.Padding(exit.RelativeToAbsolute(Rect.MinMaxRect(0f, 0f, 1f, 1f)), 50f), exit.OriginalSize, FitType.BottomRight, 2f);
        exit.TouchTap += this.OnExitOnTouchTap;

        // Three pages of pageWidth each, so currentValue runs over page indices.
        this.swipe = new SwipeController(InputManager.Instance, true);
        this.swipe.itemCount = 3;
        this.swipe.invertDirection = true;
        this.swipe.itemWidth = this.pageWidth;

        // Three page dots centred at half the window width, 30 below the first panel's bottom.
        this.counter = this.root.CreateCounter(true, Global.Instance.GuiSpriteSheet, "pageInactive", "pageActive", 15);
        this.counter.Count = 3;
        var p = this.counter.RelativeToAbsolute(new Vector2(0.5f, 0.925f));
        this.counter.X = p.x;
        this.counter.Y = pageContainer1.Bottom + 30f;
        this.counter.ButtonClicked += this.CounterNavigateTo;

        Global.Instance.FadeIn(null);

        CreateSocial();
        // Needs CreateSocial to have created the twitter button first.
        exit.Bottom = this.twitter.Bottom;

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// While the exit fade runs, paging is frozen. The counter rounds currentValue, so 1.6 shows
    /// page 2. X = -currentValue × itemWidth, so a value of 1 shifts the scroller by one pageWidth
    /// and shows the second panel.
    /// </summary>
    private void Update()
    {
        if (this.fadeLayer.Visible) {
            return;
        }
        this.swipe.Update();
        this.counter.Current = (int)(swipe.currentValue + 0.5f);
        this.scroller.X = -swipe.currentValue * swipe.itemWidth;
    }
}
