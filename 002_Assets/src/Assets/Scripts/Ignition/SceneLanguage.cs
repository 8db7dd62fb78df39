/*
 * Runs the language picker scene. Awake checks for expansion files on Android. Start builds a
 * background, one button per entry in Global.Languages and two help labels, then fades them in. A
 * tap picks a language, and the UI fades out before settings are saved and EndGame runs. The
 * animating flag blocks overlapping fades and taps made during a fade.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SceneLanguage : MonoBehaviour
{
	GuiSprite background;
	GuiContainer root;
	GuiLabel textHelp;
	GuiLabel titleHelper;
	List<GuiButton> languageSprites = new List<GuiButton>();
	bool animating;

	void BeginGame ()
	{
		Global.Instance.SaveSettings ();
		Global.Instance.EndGame (false);
	}

	/// <summary>
	/// Progress is clamped to 0..1, so interpolator overshoot cannot push alpha out of range.
	/// </summary>
	void ApplyAnimation (float progress)
	{
		progress = Mathf.Clamp (progress, 0f, 1f);
		titleHelper.Alpha = progress;
		textHelp.Alpha = progress;

		foreach (var button in languageSprites) {
			button.Alpha = progress;
		}
	}

	IEnumerator StartAnimation ()
	{
		if (animating) {
			yield break;
		}
		animating = true;
		var interpolator = Interpolator.Lerp (0, 1, 1f, true);
		while (interpolator.MoveNext ()) {
			float progress = (float)interpolator.Current;
			ApplyAnimation (progress);
			yield return null;
		}
		animating = false;
	}

	/// <summary>
	/// The callback runs only after the fade-out completes. If a fade is already running, this
	/// returns without calling it.
	/// </summary>
	IEnumerator EndAnimation (Action callback)
	{
		if (animating) {
			yield break;
		}
		animating = true;
		var interpolator = Interpolator.Lerp (1, 0, 1f, true);
		while (interpolator.MoveNext ()) {
			float progress = (float)interpolator.Current;
			ApplyAnimation (progress);
			yield return null;
		}
		animating = false;
		SystemHelper.Run (callback);
	}
	
	/// <summary>
	/// Taps during either fade are ignored, so the language cannot be set twice.
	/// </summary>
	void ChooseLanguage (int index)
	{
		if (animating) {
			return;
		}

		Global.Instance.Language = Global.Languages [index];
		StartCoroutine (EndAnimation (BeginGame));
	}

	void OnDestroy ()
	{
		if (root != null) {
			Destroy (root.gameObject);
			root = null;
		}
	}

	void Start ()
	{
		root = Global.Instance.Gui.Window.CreateContainer ();
		root.name = "MainInterface";
		root.Z = 1f;

		background = root.CreateSprite (true, Global.Instance.GuiSpriteSheet, "background");
		background.Bounds = BoundsHelper.Fit (background.RelativeToAbsolute (Rect.MinMaxRect (0, 0, 1, 1)), background.OriginalSize, FitType.Fill, 1);
		background.Z = 2.5f;

		var slots = Rect.MinMaxRect (0, 0.4f, 1, 0.6f);
		slots = BoundsHelper.Padding (root.RelativeToAbsolute (slots), 50f);
		for (var l = 0; l < Global.Languages.Length; ++l) {
			// A per-iteration copy, because every lambda would otherwise capture the single loop
			// variable and see its final value.
			int index = l;
			var spriteName = "btnOptLanguage" + (Global.Languages [l]).ToUpperInvariant ();
			var button = root.CreateButton (true, Global.Instance.GuiSpriteSheet, spriteName, spriteName + "Hit");
			// The buttons share the middle band of the slots area. Each language gets an equal
			// cell, which is padded by 5 and best-fitted to the sprite's size.
			button.Bounds = BoundsHelper.Fit (BoundsHelper.Padding (BoundsHelper.Cell (BoundsHelper.Padding (BoundsHelper.Cell (slots, 1, 3, 0), 50), Global.Languages.Length, 1, l), 5), button.OriginalSize, FitType.BestFit, 1);
			button.TouchTap += () => {
				ChooseLanguage (index);
			};
			languageSprites.Add (button);
		}

		textHelp = root.CreateLabel (false, Global.Instance.FontNormal);
		textHelp.Bounds = textHelp.RelativeToAbsolute (Rect.MinMaxRect (.2f, .7f, .8f, .9f));
		textHelp.VerticalAlignment = VerticalAlignment.Top;
		textHelp.HorizontalAlignment = HorizontalAlignment.Center;
		textHelp.Color = Color.white;
		textHelp.FontSize = textHelp.Height / 5;
		textHelp.Text = "You can change the language later in the settings menu";
		textHelp.WordWrap = true;

		titleHelper = root.CreateLabel (false, Global.Instance.FontNormal);
		titleHelper.Bounds = titleHelper.RelativeToAbsolute (Rect.MinMaxRect (.1f, 0.2f, .9f, 0.3f));
		titleHelper.VerticalAlignment = VerticalAlignment.Middle;
		titleHelper.HorizontalAlignment = HorizontalAlignment.Center;
		titleHelper.Color = Color.white;
		titleHelper.FontSize = titleHelper.Height * 0.8f;
		titleHelper.Text = "Choose your language";
		titleHelper.WordWrap = true;

		// Starts fully transparent so StartAnimation fades from 0 up to 1 over one second.
		ApplyAnimation (0f);

		Global.Instance.Language = Global.Instance.Language;
		Global.Instance.FadeInInstant ();
		StartCoroutine (StartAnimation ());
		Resources.UnloadUnusedAssets ();
	}

	/// <summary>
	/// Does nothing unless running on Android. When the main or patch expansion path cannot be
	/// found, it starts a fetch. A missing expansion directory is only logged.
	/// </summary>
	void LoadOBB()
	{
		if(!GooglePlayDownloader.RunningOnAndroid())
			return;

		string expPath = GooglePlayDownloader.GetExpansionFilePath();
		if (expPath != null) {
			string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
			string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);
			
			if (mainPath == null || patchPath == null){
				GooglePlayDownloader.FetchOBB();
			}
		} else {
			Debug.Log("Google.GetExpansionFilePath failed");
		}
	}

	void Awake()
	{
		Debug.Log("Before loading OBB");
		LoadOBB ();
		Debug.Log("After loading OBB");
	}
}
