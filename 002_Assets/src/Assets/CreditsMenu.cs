/*
 * Shows a dark panel with a footer sprite, one partner logo at a time, and next and previous
 * buttons. Initialize must run first: it builds the sprites and buttons, loads the logo list and
 * shows the first logo. Each enable resets to the first logo and starts a coroutine loop that
 * fades the logo out, swaps in the next one and fades it back in, repeating while state returns to
 * On. A button tap sets state to Offline, which ends the loop after the running pass and steps the
 * logo by hand.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     Draws the credits display and manages its currently displayed state.
///     Cycles through the partner logos automatically; tapping next or previous
///     switches to manual browsing.
/// </summary>
public class CreditsMenu : MonoBehaviour
{
    /// <summary>
    /// On lets the automatic cycle continue, Off marks a pass in progress, and Offline stops the
    /// cycle after its current pass.
    /// </summary>
    public enum CreditsState
    {
        On,
        Off,
        Offline
    }

    public CreditsState state;
    private GuiSprite background;

    private GuiSprite creditImage;
    /// <summary>
    /// May step one past either end briefly; UpdateCreditImage wraps it back before it is used.
    /// </summary>
    private int imageIndex;
    private IList<string> images;
    private GuiButton previousBtn;
    private GuiSprite rodape;
    private GuiContainer root;
    private float rootVerticalEnd;
    private float rootVerticalStart;
    private SpriteSheet sheet;
    private GuiButton nextBtn;

    public bool Visible
    {
        get { return root.Visible; }
        set { root.Visible = value; }
    }

    /// <summary>
    ///     Animate the CreditsMenu from 0 to 1
    /// </summary>
    /// <param name="progress"></param>
    public void Animate(float progress)
    {
        // Clamping holds out-of-range input, such as 1.4, at the full value; all three sprites use
        // the same Phase call so they fade in together.
        progress = Mathf.Clamp(progress, 0, 1);
        background.Alpha = Mathf.Lerp(0, 1, Interpolator.Phase(progress, 1, 6));
        rodape.Alpha = Mathf.Lerp(0, 1, Interpolator.Phase(progress, 1, 6));
        creditImage.Alpha = Mathf.Lerp(0, 1, Interpolator.Phase(progress, 1, 6));
    }

    public void Initialize(GuiContainer parent)
    {
        root = parent.CreateContainer();
        root.name = "CreditsMenu";
        root.RelativeBounds = new Rect(0, 0, 0, 0);

        transform.parent = root.transform;

        // Credits sprite sheet
        sheet = SpriteSheet.Load("Credits/Credits");

        rootVerticalStart = root.Y;
        rootVerticalEnd = 0;

        images =
            new string[]
            {
                "ISEP_1",
                "vcampus_2",
                "gabrovo_3",
                "kaunas_4",
                "inveslan_5",
                "HRDC_6",
                "Pelotas_7",
                "UFRGS_8"
            };
        imageIndex = 0;

        // Background
        background = root.CreateSprite(false, MonoSingleton<Global>.Instance.GuiSpriteSheet, "white");
        background.Bounds = background.RelativeToAbsolute(Rect.MinMaxRect(0f, 0.0f, 1f, 1f));
        background.Color = new Color32(34, 34, 34, 1);
        
        background.Z = 1f;

        // Layers

        rodape = root.CreateSprite(false, sheet, "rodape");
        rodape.Bounds = BoundsHelper.Fit(BoundsHelper.Cell(background.RelativeToAbsolute(Rect.MinMaxRect(0, 0.1f, 1, 1f)), 1, 2, 1), rodape.OriginalSize, FitType.BottomCenter, 1);
        
        nextBtn = root.CreateButton(true, sheet, "btnNext", "btnNextHit");
        // Fitted at twice its sprite size against the right edge of the full area, inset by 10.
        nextBtn.Bounds = BoundsHelper.Fit(BoundsHelper.Padding(nextBtn.RelativeToAbsolute(Rect.MinMaxRect(0f, 0f, 1f, 1f)), 10f), nextBtn.OriginalSize * 2f, FitType.MiddleRight, 1);
        nextBtn.Z = 0;

        nextBtn.TouchTap += () =>
        {
            state = CreditsState.Offline;
            // With eight names, index 7 becomes 8 and wraps to 0.
            imageIndex++;
            if (imageIndex >= images.Count)
                imageIndex = 0;
            UpdateCreditImage();
        };

        previousBtn = root.CreateButton(true, sheet, "btnPrevious", "btnPreviousHit");
        previousBtn.Bounds = BoundsHelper.Fit(BoundsHelper.Padding(previousBtn.RelativeToAbsolute(Rect.MinMaxRect(0f, 0f, 1f, 1f)), 10f), previousBtn.OriginalSize * 2f, FitType.MiddleLeft, 1);
        previousBtn.Z = 0;

        previousBtn.TouchTap += () =>
        {
            state = CreditsState.Offline;
            // Index 0 becomes -1 and wraps to the last entry, 7.
            imageIndex--;
            if (imageIndex < 0)
                imageIndex = images.Count - 1;
            UpdateCreditImage();
        };

		// Shows the first logo; the automatic cycle starts only from OnEnable or the coroutine.
		UpdateCreditImage ();
        state = CreditsState.On;
    }

    private void BeginAnimation()
    {
        // Moving to Off at once means a second call during a pass does nothing. The index advances
        // before the fade-out, so the visible logo stays until UpdateCreditImage swaps it midway.
        if (state == CreditsState.On)
        {
            state = CreditsState.Off;
            imageIndex++;
			Debug.Log ("State Off");
            StartCoroutine(AnimatePartners());
        }
    }

    private IEnumerator AnimatePartners()
    {
        var interpolator = Interpolator.Lerp(1f, 0f, 2f);

        while (interpolator.MoveNext())
        {
            var progress = (float) interpolator.Current;
            creditImage.Alpha = Mathf.Lerp(0, 1, Interpolator.Phase(progress, 1, 6));
            yield return null;
        }

        var oldChild = creditImage;
        if (oldChild != null)
            Destroy(oldChild.gameObject);

        UpdateCreditImage();

		// Animate back from 0 to 1
		interpolator = Interpolator.Lerp(0f, 1f, 2f);

		while (interpolator.MoveNext())
		{
			var progress = (float) interpolator.Current;
			creditImage.Alpha = Mathf.Lerp(0, 1, Interpolator.Phase(progress, 1, 6));
			yield return null;
		}

		// A tap during the fades leaves Offline set and the chain stops; otherwise BeginAnimation
		// starts the next pass, so the cycle never ends on its own.
		if (state != CreditsState.Offline) {
			Debug.Log ("State On");
			state = CreditsState.On;
			BeginAnimation ();
		}
    }

    private void OnEnable()
    {
        Debug.Log("OnEnable");
        // images is null until Initialize has run, so an earlier enable only resets the fields.
        imageIndex = 0;
        state = CreditsState.On;

        if (images != null)
        {
            UpdateCreditImage();
            BeginAnimation();
        }
    }

	void Start() {
	
	}

    private void Update()
    {
    }

    private void UpdateCreditImage()
    {
        if (imageIndex >= images.Count)
            imageIndex = 0;
        if (imageIndex < 0)
            imageIndex = images.Count - 1;

        // Only one logo sprite exists after this call.
        if (creditImage != null)
            Destroy(creditImage.gameObject);

        // Cell is 2x wider than image
        creditImage = root.CreateSprite(false, sheet, images[imageIndex]);
        // Uses the same Cell(…, 1, 2, …) split as the footer but with 0 as the last argument, over
        // the region from 0.10 to 1 of relative height inset by 150.
        creditImage.Bounds = BoundsHelper.Fit(BoundsHelper.Cell(BoundsHelper.Padding(background.RelativeToAbsolute(Rect.MinMaxRect(0, 0.10f, 1, 1f)), 150f),1,2,0), creditImage.OriginalSize, FitType.BestFit, 1);
    }
}
