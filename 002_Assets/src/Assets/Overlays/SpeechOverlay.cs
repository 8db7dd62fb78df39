/*
 * Runs a paged dialogue box with an optional speaker avatar. Callers call SetSpeaker, then run
 * Speak as a coroutine. Speak picks the narrator, player or other box and builds or reuses an
 * avatar. It reveals each page step by step, then waits for a tap before the next page. A
 * full-screen tap region shares the talking and waiting flags with Speak. While text is revealing,
 * a tap shows the whole page. While waiting, a tap hides the tap icon, and Speak polls that icon's
 * visibility to move on. Initialize runs inside Create, and Start builds the boxes and labels
 * before any Speak.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class SpeechOverlay : Overlay
{
	/// <summary>
	/// Snapshot of the speaker set by SetSpeaker. CreateAvatar and Speak read it to choose the box,
	/// the name and the animations.
	/// </summary>
	class AvatarInfo
	{
		public AvatarType AvatarType { get; set; }
		public DoodadEntity Doodad { get; set; }
		public string AnimationId { get; set; }
		public bool UseAvatar { get; set; }
		public float Position { get; set; }
		public SpriteSheet Sheet { get; set; }

		/// <summary>
		/// Empty when no doodad is given, so SetName hides the name box.
		/// </summary>
		public string Name {
			get {
				return Doodad != null ? Doodad.Name : string.Empty;
			}
		}
	}
	
	/// <summary>
	/// Seconds between calls to AdvanceText while a page is being revealed.
	/// </summary>
	private const float TextDelay = 0.01f;

	readonly Color FeedbackColor = new Color32 (187, 223, 78, 255);
	
	GuiContainer avatarContainer;
	Color playerColor = new Color32 (53, 210, 238, 255);
	GuiNineSlice nameBox;
	GuiLabel nameLabel;

	GuiNineSlice youNameBox;
	GuiLabel youNameLabel;

	GuiNineSlice dialogueNarratorBox;
	GuiNineSlice dialogueOtherBox;
	GuiNineSlice dialoguePlayerBox;

	GuiSprite tapIcon;
	/// <summary>
	/// Label areas inside the narrator box and inside the lower box, set in Start as those boxes
	/// padded by 55. Speak switches dialogueLabel between them.
	/// </summary>
	Rect topDialogueLabelBounds;
	Rect bottomDialogueLabelBounds;
	GuiLabel dialogueLabel;

	/// <summary>
	/// Avatar animated during speech. It is either the doodad itself or a sprite or mesh built for
	/// this speech, and only the built ones are destroyed at the end.
	/// </summary>
	IHasAnimation target;
	AvatarInfo currentAvatar;

	/// <summary>
	/// Flags for the current Speak. They block a second Speak and tell SpeechViewTap whether a tap
	/// skips text or ends the wait.
	/// </summary>
	bool talking;
	bool waiting;

	public static SpeechOverlay Create (GuiContainer parent)
	{
		var instance = Overlay.Create<SpeechOverlay>(parent, "Speech");
		instance.Initialize ();
		return instance;
	}

	/// <summary>
	/// Only stores the speaker. Nothing is built until the next Speak calls CreateAvatar.
	/// </summary>
	public void SetSpeaker (AvatarType avatarType, DoodadEntity doodad = null, string animationId = null, bool useAvatar = true, float position = 0, SpriteSheet sheet = null)
	{
		currentAvatar = new AvatarInfo {
			AvatarType = avatarType,
			Doodad = doodad,
			AnimationId = animationId,
			UseAvatar = useAvatar,
			Position = position,
			Sheet = sheet
		};
	}

	/// <summary>
	/// A call made while another Speak is still revealing or waiting yields nothing and shows
	/// nothing.
	/// </summary>
	public IEnumerator Speak (string text, bool feedback = false)
	{
		if (talking || waiting)
			yield break;

		target = CreateAvatar ();
		string previousAnimation = null;

		if (target != null) {
			// Remembered so the speaker returns to this animation after each page finishes
			// revealing.
			previousAnimation = target.GetCurrentAnimationId ();
		}

		dialogueNarratorBox.Visible = false;
		dialogueOtherBox.Visible = false;
		dialoguePlayerBox.Visible = false;

		youNameBox.Visible = false;
		youNameLabel.Visible = false;

		// Feedback mode tints both the other-speaker and player boxes green. Otherwise the other
		// box is white and the player box uses playerColor.
		nameBox.Color = dialogueOtherBox.Color = feedback ? FeedbackColor : Color.white;
		youNameBox.Color = dialoguePlayerBox.Color = feedback ? FeedbackColor : playerColor;

		// With no SetSpeaker call, no dialogue box is made visible and the label keeps its last
		// bounds and colour.
		if (currentAvatar != null) {
			switch (currentAvatar.AvatarType) {
			case AvatarType.Narrator:
				dialogueNarratorBox.Visible = true;

				dialogueLabel.Bounds = topDialogueLabelBounds;
				dialogueLabel.Color = Color.white;
				tapIcon.Color = new Color (1, 1, 1, 0.5f);
				break;
			case AvatarType.Me:
				dialoguePlayerBox.Visible = true;

				youNameBox.Visible = true;
				youNameLabel.Visible = true;

				dialogueLabel.Bounds = bottomDialogueLabelBounds;
				dialogueLabel.Color = Color.black;
				tapIcon.Color = new Color (0, 0, 0, 0.5f);
				break;
			case AvatarType.Doodad:
				dialogueOtherBox.Visible = true;

				dialogueLabel.Bounds = bottomDialogueLabelBounds;
				dialogueLabel.Color = Color.black;
				tapIcon.Color = new Color (0, 0, 0, 0.5f);
				break;
			}
		}
		
		SetName ();

		dialogueLabel.ResetColor ();

		var pages = dialogueLabel.WrapAndPaginate (text);
		foreach (var page in pages) {
			Begin (page);

			talking = true;
			// A non-null target implies currentAvatar is set, because CreateAvatar returns null
			// when it is not.
			if (target != null && currentAvatar.AnimationId != null) {
				target.ChangeAnimation (currentAvatar.AnimationId);
			}
			// Each pass advances the reveal once and then waits TextDelay seconds. It stops once
			// AdvanceText returns true.
			while (Talking()) {
				yield return new WaitForSeconds (TextDelay);
			}
			talking = false;
			if (target != null && previousAnimation != null) {
				target.ChangeAnimation (previousAnimation);
			}

			BeginWaitingForTap ();
			waiting = true;
			// Checked once per frame. It ends when a tap hides tapIcon.
			while (WaitingForTap()) {
				yield return null;
			}
			waiting = false;
			End ();
		}

		// A doodad used directly stays in the scene, while a sprite or mesh avatar built by
		// CreateAvatar is destroyed.
		if (target != null && !(target is DoodadEntity)) {
			UnityEngine.Object.Destroy (target.AnimationGameObject);
			target = null;
		}

		Clear ();
	}

	/// <summary>
	/// Puts the full page text in the label but hides it, so AdvanceText can reveal it. It also
	/// shows the overlay and hides the tap icon left from the previous page.
	/// </summary>
	void Begin (string text)
	{
		dialogueLabel.Text = text;
		dialogueLabel.HideText ();
		Container.Visible = true;
		tapIcon.Visible = false;
	}

	void BeginWaitingForTap ()
	{
		tapIcon.Visible = true;
	}

	void Clear ()
	{
		avatarContainer.Clear ();
	}

	/// <summary>
	/// The sprite gets both the doodad's current animation and the speaking animation. Position
	/// picks a half-width column: left = position / 2, so 0 gives x 0..0.5 and 1 gives 0.5..1. The
	/// column is padded, then the frame is fitted by height and centred.
	/// </summary>
	GuiAnimatedSprite CreateAnimatedSprite (SpriteSheet spriteSheet, SpriteAnimations.SpriteAnimation oldAnimation, SpriteAnimations.SpriteAnimation spriteAnimation, float position)
	{
		var guiAnimatedSprite = avatarContainer.CreateAnimatedSprite (false, spriteSheet, new List<SpriteAnimations.SpriteAnimation> { oldAnimation, spriteAnimation});
		// Keeps the fitted bounds fixed when frames of different sizes play.
		guiAnimatedSprite.UpdateSizeWhenFrameChanged = false;
		guiAnimatedSprite.Z = 1.5f;

		var left = position / 2;

		guiAnimatedSprite.Bounds = 
			BoundsHelper.Fit (
				BoundsHelper.Padding (
					guiAnimatedSprite.RelativeToAbsolute (Rect.MinMaxRect (left, 0, left + 0.5f, 1)), 
					100, 100, 100, 0),
				guiAnimatedSprite.OriginalSize, FitType.FitHeightCenter, 1);
		return guiAnimatedSprite;
	}

	/// <summary>
	/// Returns null when there is no doodad, or when a 2D doodad lacks either animation. In that
	/// case Speak animates nothing. With UseAvatar false, the doodad in the world is animated
	/// instead.
	/// </summary>
	IHasAnimation CreateAvatar ()
	{
		if (currentAvatar == null || currentAvatar.Doodad == null) {
			return null;
		}
		if (!currentAvatar.UseAvatar) {
			return currentAvatar.Doodad;
		}
		if (currentAvatar.Doodad.Avatar3D) {
			var width = avatarContainer.Gui.Window.Width;
			var height = avatarContainer.Gui.Window.Height;
			var heightModifier = 2;
			// The mesh is twice the window height. Its x offset is (Position - 0.5) * width / 2,
			// so with a 1024-wide window, position 0 gives -256 and position 1 gives +256. Its y
			// offset is a sixth of the window height.
			var guiDoodad = new DoodadMesh (avatarContainer.transform, width, height * heightModifier, currentAvatar.Doodad.Thickness + 500, (currentAvatar.Position - 0.5f) * (width / 2), -(height * heightModifier) / 12);
			guiDoodad.ChangeAnimation (currentAvatar.Doodad.GetCurrentAnimationIdForAvatar ());

			return guiDoodad;
		} else {
			var oldAnimation = currentAvatar.Doodad.GetSpriteAnimation (currentAvatar.Doodad.GetCurrentAnimationIdForAvatar ());
			if (oldAnimation == null) {
				return null;
			}
			var spriteAnimation = currentAvatar.Doodad.GetSpriteAnimation (currentAvatar.AnimationId);
			if (spriteAnimation == null) {
				return null;

			}
			return CreateAnimatedSprite (currentAvatar.Sheet, oldAnimation, spriteAnimation, currentAvatar.Position);
		}
	}

	void End ()
	{
		Container.Visible = false;
		dialogueLabel.Text = string.Empty;
	}

	void EndWaitingForTap ()
	{
		tapIcon.Visible = false;
	}

	void Initialize ()
	{
		// Initialize runs from Create, so avatarContainer exists before Unity calls Start.
		Container.Z = -3;

		avatarContainer = Container.CreateContainer ();
		avatarContainer.name = "Avatars";
	}

	void SetName ()
	{
		SetName (currentAvatar == null ? null : currentAvatar.Name);
	}

	/// <summary>
	/// Null or empty names hide both the name box and its label.
	/// </summary>
	void SetName (string name)
	{
		if (string.IsNullOrEmpty (name)) {
			nameBox.Visible = false;
			nameLabel.Visible = false;
			nameLabel.Text = string.Empty;
		} else {
			nameBox.Visible = true;
			nameLabel.Visible = true;
			nameLabel.Text = name;
			nameLabel.ShowText ();
		}
	}

	void Skip ()
	{
		dialogueLabel.ShowText ();
	}

	/// <summary>
	/// Both checks can apply in turn, but Speak sets only one of the flags at a time.
	/// </summary>
	void SpeechViewTap ()
	{
		if (waiting) {
			EndWaitingForTap ();
		}

		if (talking) {
			Skip ();
		}
	}

	/// <summary>
	/// The tap region covers the whole container at Z 0. Boxes and labels are laid out in order
	/// because each later element takes its bounds from an earlier one.
	/// </summary>
	void Start ()
	{
		GuiRegion speechClick = Container.CreateRegion ();
		speechClick.name = "SpeechClick";
		speechClick.RelativeBounds = Rect.MinMaxRect (0, 0, 1, 1);
		speechClick.TouchTap += () => {
			SpeechViewTap ();
		};
		speechClick.Z = 0f;

		dialogueOtherBox = Container.CreateNineSlice (false, Global.Instance.GuiSpriteSheet, "dialogOther#");
		dialogueOtherBox.name = "DialogueOtherBox";
		dialogueOtherBox.Bounds = BoundsHelper.Padding (
			dialogueOtherBox.RelativeToAbsolute (
				Rect.MinMaxRect (
					0,
					0.66f,
					1,
					1
				)
			),
			50, 50, 0, 50
		);
		dialogueOtherBox.Z = 1f;

		dialoguePlayerBox = Container.CreateNineSlice (false, Global.Instance.GuiSpriteSheet, "dialogPlayer#");
		dialoguePlayerBox.name = "DialoguePlayerBox";
		dialoguePlayerBox.Color = playerColor;
		// The player box shares the other-speaker box's area, and only one of the two is shown at
		// a time.
		dialoguePlayerBox.Bounds = dialogueOtherBox.Bounds;
		dialoguePlayerBox.Z = 1f;

		dialogueNarratorBox = Container.CreateNineSlice (false, Global.Instance.GuiSpriteSheet, "dialogNarrator#");
		dialogueNarratorBox.name = "DialogueNarratorBox";
		dialogueNarratorBox.Bounds = BoundsHelper.Padding (
			dialogueNarratorBox.RelativeToAbsolute (
				Rect.MinMaxRect (
					0,
					0.1f,
					1,
					0.44f
				)
			),
			50, 50, 50, 0
		);
		dialogueNarratorBox.Z = 1f;

		topDialogueLabelBounds = BoundsHelper.Padding(dialogueNarratorBox.Bounds, 55);
		bottomDialogueLabelBounds = BoundsHelper.Padding (dialogueOtherBox.Bounds, 55);

		dialogueLabel = Container.CreateLabel (false, Global.Instance.FontNormal);
		dialogueLabel.name = "DialogueLabel";
		dialogueLabel.Bounds = bottomDialogueLabelBounds;
		dialogueLabel.Text = string.Empty;
		// Sized for about three lines, so a label 200 high gets font size 60.
		dialogueLabel.FontSize = (dialogueLabel.Height / 3) * 0.9f;
		dialogueLabel.Z = 0.9f;
		dialogueLabel.Color = Color.black;

		nameBox = Container.CreateNineSlice (false, Global.Instance.GuiSpriteSheet, "dialogOther#");
		nameBox.name = "NameBox";
		nameBox.Width = dialogueOtherBox.Width * 0.25f;
		nameBox.Height = dialogueOtherBox.Height * 0.25f;
		nameBox.X = dialogueOtherBox.X;
		// Y grows downward here, so the name tag sits 5 units above the box's top edge at a
		// quarter of its size.
		nameBox.Y = (dialogueOtherBox.Y - nameBox.Height) - 5;
		nameBox.Z = 1;

		youNameBox = Container.CreateNineSlice (false, Global.Instance.GuiSpriteSheet, "dialogPlayer#");
		youNameBox.name = "YouNameBox";
		youNameBox.Width = dialoguePlayerBox.Width * 0.25f;
		youNameBox.Height = dialoguePlayerBox.Height * 0.25f;
		// The player tag is right-aligned to the player box, while the other tag is left-aligned.
		youNameBox.X = dialoguePlayerBox.Bounds.xMax - youNameBox.Width;
		youNameBox.Y = (dialoguePlayerBox.Y - youNameBox.Height) - 5;
		youNameBox.Z = 1;
		youNameBox.Color = playerColor;
		
		nameLabel = Container.CreateLabel (false, Global.Instance.FontNormal);
		nameLabel.name = "NameLabel";
		nameLabel.Color = Color.black;
		nameLabel.Bounds = BoundsHelper.Padding(nameBox.Bounds, 5);
		nameLabel.FontSize = nameLabel.Height * 0.6f;
		nameLabel.VerticalAlignment = VerticalAlignment.Middle;
		nameLabel.HorizontalAlignment = HorizontalAlignment.Center;
		nameLabel.Text = string.Empty;
		nameLabel.Z = 0.9f;

		youNameLabel = Container.CreateLabel (false, Global.Instance.FontNormal);
		youNameLabel.name = "YouNameLabel";
		youNameLabel.Color = Color.black;
		youNameLabel.Bounds = BoundsHelper.Padding (youNameBox.Bounds, 5);
		youNameLabel.FontSize = youNameLabel.Height * 0.6f;
		youNameLabel.VerticalAlignment = VerticalAlignment.Middle;
		youNameLabel.HorizontalAlignment = HorizontalAlignment.Center;
		youNameLabel.Z = 0.9f;
		youNameLabel.Localizable = true;
		youNameLabel.Text = "You";

		tapIcon = Container.CreateSprite (false, Global.Instance.GuiSpriteSheet, "iconTouch");
		tapIcon.name = "TapIcon";
		tapIcon.Bounds = BoundsHelper.Fit (
			BoundsHelper.Padding (
				dialogueOtherBox.Bounds, 15
			), 
			tapIcon.OriginalSize, FitType.BottomRight, 0.65f
		);
		tapIcon.Z = 0.95f;
		// Parented to the label's transform so the icon sits in the label's hierarchy.
		tapIcon.gameObject.transform.parent = dialogueLabel.gameObject.transform;
		tapIcon.Visible = false;

		Container.Visible = false;
	}

	bool Talking ()
	{
		// AdvanceText returning false means more text is left to reveal.
		return !dialogueLabel.AdvanceText ();
	}

	void Update ()
	{
		float wave = Mathf.Sin (Time.time * 5.0f);
		// The pulse moves alpha between 0.2 and 0.8, repeating about every 1.26 seconds (2π / 5).
		tapIcon.Alpha = 0.5f - (wave * 0.3f);
	}

	bool WaitingForTap ()
	{
		// Visibility is the wait state: a tap in SpeechViewTap hides the icon and ends the wait.
		return tapIcon.Visible;
	}
}
