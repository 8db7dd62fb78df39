/*
 * Builds the settings panel: one button per language, a volume slider with mute and max shortcuts,
 * a delete-all-saves button and a label in the bottom-left. Language and volume changes are
 * written straight to the Global singleton. The delete button opens a message box, and only a yes
 * answer clears the save game. Animate slides the panel between its initial Y and 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SettingsMenu
{
    private readonly GuiContainer root;
    private float rootVerticalEnd;
    private float rootVerticalStart;
    private GuiSlider volumeSlider;
    private List<GuiButton> languageSprites = new List<GuiButton>();

    public SettingsMenu(GuiContainer parent)
    {
        root = parent.CreateContainer();
        root.name = "SettingsMenu";
        root.RelativeBounds = new Rect(0, 1, 0, 0);
        rootVerticalStart = root.Y;
        rootVerticalEnd = 0;

        // The content area runs from 10% to 100% of the height and is split by Cell into three
        // rows: languages in row 0, the slider in row 1 and delete in row 2.
        Rect linePosition = root.RelativeToAbsolute(Rect.MinMaxRect(0, 0.1f, 1, 1));
        linePosition = BoundsHelper.Padding(linePosition, 50);

        // Language
        for (int i = 0; i < Global.Languages.Length; i++)
        {
            int index = i;
            string spriteName = "btnOptLanguage" + Global.Languages[i].ToUpperInvariant();
            GuiButton sprite = root.CreateButton(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, spriteName, spriteName + "Hit");
            sprite.Mode = ButtonMode.Manual;
            // Row 0 is padded by 50, split into one column per language, and each cell is padded
            // by 5 before the sprite is fitted.
            sprite.Bounds = BoundsHelper.Fit(BoundsHelper.Padding(BoundsHelper.Cell(BoundsHelper.Padding(BoundsHelper.Cell(linePosition, 1, 3, 0), 50), Global.Languages.Length, 1, i), 5), sprite.OriginalSize);
            sprite.TouchTap += () => ChangeLanguage(index);
            languageSprites.Add(sprite);
        }
        // Highlights the current language at startup.
        UpdateLanguageHighlighted();

        // Slider
        volumeSlider = root.CreateSlider(Orientation.Horizontal, "SoundHandle");
        
        volumeSlider.Bounds = BoundsHelper.Padding(BoundsHelper.Cell(linePosition, 1, 3, 1), 50);
        // The slider spans from the second language button's left edge to the second-to-last
        // button's right edge, which frees the outer columns for the mute and max icons. Indexing
        // [1] needs at least two languages.
        volumeSlider.Bounds = Rect.MinMaxRect(languageSprites[1].Bounds.x, volumeSlider.Y, languageSprites[languageSprites.Count - 2].Bounds.xMax, volumeSlider.Bounds.yMax);
        volumeSlider.Bounds = BoundsHelper.Padding(volumeSlider.Bounds, 0, 40);
        // The value is set before ValueChanged is subscribed, so this initial assignment does not
        // run OnVolumeChanged.
        volumeSlider.Value = MonoSingleton<Global>.Instance.SoundVolume;
        volumeSlider.ValueChanged += OnVolumeChanged;

        GuiSprite soundBar = root.CreateSprite(false, MonoSingleton<Global>.Instance.GuiSpriteSheet, "SoundBar");
        soundBar.Bounds = BoundsHelper.Fit(volumeSlider.Bounds, soundBar.OriginalSize);
        soundBar.Z = 0.1f;

        float paddingHorizontal = 30;
        GuiSprite soundMute = root.CreateSprite(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "SoundMute");
        // Puts the mute icon in the first language column, at the slider's Y and height; the max
        // icon mirrors this in the last column.
        soundMute.Bounds = BoundsHelper.Padding(languageSprites[0].Bounds, paddingHorizontal);
        soundMute.Y = volumeSlider.Y;
        soundMute.Height = volumeSlider.Height;
        soundMute.Bounds = BoundsHelper.Fit(soundMute.Bounds, soundMute.OriginalSize);
        soundMute.TouchTap += () => { volumeSlider.Value = 0; };

        GuiSprite soundMax = root.CreateSprite(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "SoundMax");
        soundMax.Bounds = BoundsHelper.Padding(languageSprites[languageSprites.Count - 1].Bounds, paddingHorizontal);
        soundMax.Y = volumeSlider.Y;
        soundMax.Height = volumeSlider.Height;
        soundMax.Bounds = BoundsHelper.Fit(soundMax.Bounds, soundMax.OriginalSize);
        soundMax.TouchTap += () => { volumeSlider.Value = 1; };

        // Delete button
        GuiButton reset = root.CreateButton(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "btnDeleteAll", "btnDeleteAllHit");
        reset.Bounds = BoundsHelper.Fit(BoundsHelper.Padding(BoundsHelper.Cell(linePosition, 1, 3, 2), 25), reset.OriginalSize);
        reset.TouchTap += reset_TouchTap;
        reset.Localizable = true;


        GuiLabel version = root.CreateLabel(false, MonoSingleton<Global>.Instance.FontNormal);
        version.Color = Color.white;
        version.Bounds = version.RelativeToAbsolute(Rect.MinMaxRect(0, 0, 1, 1));
        version.VerticalAlignment = VerticalAlignment.Bottom;
        version.HorizontalAlignment = HorizontalAlignment.Left;
        // The font is 1/30 of the label height, and the text is anchored to the bottom-left
        // corner.
        version.FontSize = version.Height/30;
        version.Text = "2014080401";
    }

    public bool Visible
    {
        get { return root.Visible; }
        set { root.Visible = value; }
    }

    public void Animate(float progress)
    {
        progress = Mathf.Clamp(progress, 0, 1);
        root.Y = Mathf.Lerp(rootVerticalStart, rootVerticalEnd, progress);
    }

    private void ChangeLanguage(int index)
    {
        MonoSingleton<Global>.Instance.Language = Global.Languages[index];
        UpdateLanguageHighlighted();
    }

    private void OnResetConfirmation(bool value)
    {
        if (value)
        {
            // Only a confirming answer clears saved data; declining does nothing.
            SaveGame.Clear();
        }
    }

    private void OnVolumeChanged()
    {
        MonoSingleton<Global>.Instance.SoundVolume = volumeSlider.Value;
    }

    private void UpdateLanguageHighlighted()
    {
        for (int i = 0; i < Global.Languages.Length; i++)
        {
            // Toggles on only the button whose language equals the current one. If the current
            // language is not in the list, no button is toggled.
            languageSprites[i].Toggled = Global.Languages[i] == MonoSingleton<Global>.Instance.Language;
        }
    }

    private void reset_TouchTap()
    {
        // The message box reports the answer to OnResetConfirmation, and its texts come through
        // guiTranslation.
        root.CreateMessageBox(MonoSingleton<Global>.Instance.GuiSpriteSheet, MonoSingleton<Global>.Instance.FontNormal, MonoSingleton<Global>.Instance.guiTranslation.GetString("Delete all saved game data?"), OnResetConfirmation, -2, MonoSingleton<Global>.Instance.guiTranslation.GetString("YES"), MonoSingleton<Global>.Instance.guiTranslation.GetString("NO"));
    }
}
