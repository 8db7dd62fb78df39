/*
 * Shows a one-line tooltip that slides in, holds, and slides back out. Start lays out the box and
 * label and records their shown and hidden Y positions. Show then runs Enter, the hold and Leave
 * in sequence. SetPosition blends both elements between those positions, and a tap anywhere sets
 * skip to cut the hold short.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class TooltipOverlay : Overlay
{
	const float SlideDuration = 0.15f;
	const float WaitDuration = 1.5f;

	GuiNineSlice dialogueBox;
	GuiLabel dialogueLabel;
	float endDialogueBoxY;
	float endDialogueLabelY;
	bool skip;
	float startDialogueBoxY;
	float startDialogueLabelY;

	public static TooltipOverlay Create (GuiContainer parent, GameManager manager)
	{
		return Overlay.Create<TooltipOverlay>(parent, "Tooltip");
	}

	public IEnumerator Show (string text)
	{
		skip = false;
		// Only the first wrapped page is shown, and any further text is dropped.
		dialogueLabel.Text = dialogueLabel.WrapAndPaginate (text).FirstOrDefault () ?? string.Empty;
		dialogueLabel.ForceLocalize ();
		SetPosition (0);

		Container.Visible = true;
		yield return StartCoroutine (Enter ());
		// Enter can stop with progress just short of 1, so this sets the exact final position.
		SetPosition (1);

		var timer = 0f;
		// Holds for 1.5 seconds or until a tap sets skip, checking once per frame.
		while (timer < WaitDuration) {
			if (skip) {
				break;
			}

			timer += Time.deltaTime;
			yield return null;
		}

		yield return StartCoroutine (Leave ());

		SetPosition (0);
		Container.Visible = false;

		yield return new WaitForSeconds (0.2f);
	}

	public void Start ()
	{
		GuiRegion speechClick = Container.CreateRegion ();
		speechClick.name = "TooltipClick";
		speechClick.RelativeBounds = Rect.MinMaxRect (0, 0, 1, 1);
		speechClick.Z = 0f;
		speechClick.TouchTap += () => {
			skip = true;
		};

		dialogueBox = Container.CreateNineSlice (false, Global.Instance.GuiSpriteSheet, "dialogNarrator#");
		dialogueBox.name = "SpeechBox";
		dialogueBox.Bounds = BoundsHelper.Translate (
			dialogueBox.RelativeToAbsolute (
				Rect.MinMaxRect (
					0.3f,
					0.1f,
					0.7f,
					0.2f
				)
			),
			0, 50
		);
		dialogueBox.Z = 1f;

		// The hidden position is two box heights lower in Y than the shown one. The label is
		// offset by the same amount so both move together.
		var height = dialogueBox.Height * 2;
		endDialogueBoxY = dialogueBox.Y;
		startDialogueBoxY = dialogueBox.Y - height;

		dialogueLabel = Container.CreateLabel (false, Global.Instance.FontNormal);
		dialogueLabel.name = "DialogueLabel";
		dialogueLabel.Color = Color.white;
		dialogueLabel.Bounds = BoundsHelper.Padding (dialogueBox.Bounds, 10f, 5f);
		dialogueLabel.Text = string.Empty;
		dialogueLabel.HorizontalAlignment = HorizontalAlignment.Center;
		dialogueLabel.VerticalAlignment = VerticalAlignment.Middle;
		dialogueLabel.FontSize = (dialogueLabel.Bounds.height / 2) * 0.8f;
		dialogueLabel.Localizable = true;
		dialogueLabel.Z = 0.9f;

		endDialogueLabelY = dialogueLabel.Y;
		startDialogueLabelY = dialogueLabel.Y - height;

		Container.Visible = false;
	}

	IEnumerator Enter ()
	{
		var progress = 0f;
		while (progress < 1f) {
			SetPosition (progress);
			// With SlideDuration 0.15 at 60 fps, each frame adds about 0.11, so the slide takes
			// about nine frames.
			progress += Time.deltaTime / SlideDuration;
			yield return null;
		}
	}

	IEnumerator Leave ()
	{
		var progress = 1f;
		while (progress > 0f) {
			SetPosition (progress);
			progress -= Time.deltaTime / SlideDuration;
			yield return null;
		}
	}

	void SetPosition (float progress)
	{
		// SmoothStep eases the start and end of the slide, and progress 0 and 1 give the start and
		// end Y exactly.
		dialogueLabel.Y = Mathf.SmoothStep (startDialogueLabelY, endDialogueLabelY, progress);
		dialogueBox.Y = Mathf.SmoothStep (startDialogueBoxY, endDialogueBoxY, progress);
	}
}
