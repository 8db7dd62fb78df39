/*
 * A room entity that shows text through a child TextBox, which holds its text, size, visibility
 * and drawn position, while the room position, name, interactivity, dragging and thickness stay on
 * the entity. Create adds it to a new object named by the model's id, and Initialize copies the
 * TextModel into both, looking up localizable strings.
 */
using System.Globalization;
using Obrerix.Model;
using UnityEngine;

public class TextEntity : AreaRoomEntity
{
	private TextBox textBox;

	public override bool Draggable { get; set; }

	public override float Height
	{
		get
		{
			return textBox.Height;
		}
		set
		{
			textBox.Height = value;
		}
	}

	public override bool Interactive { get; set; }

	public override string Name { get; set; }

	public string Text
	{
		get
		{
			return textBox.Text;
		}
		set
		{
			textBox.Text = value;
		}
	}

	public override float Thickness { get; set; }

	public override bool Visible
	{
		get
		{
			return textBox.Visible;
		}
		set
		{
			textBox.Visible = value;
		}
	}

	public override float Width
	{
		get
		{
			return textBox.Width;
		}
		set
		{
			textBox.Width = value;
		}
	}

	/// <summary>
	/// Only stored here; the box's own position is written through FinalX and FinalY.
	/// </summary>
	public override float X { get; set; }

	public override float Y { get; set; }

	// --- Protected ---
	protected override float FinalX
	{
		get
		{
			return textBox.X;
		}
		set
		{
			textBox.X = value;
		}
	}

	protected override float FinalY
	{
		get
		{
			return textBox.Y;
		}
		set
		{
			textBox.Y = value;
		}
	}

	public static TextEntity Create(SpriteFont font, Room room, TextModel data)
	{
		GameObject go = new GameObject(data.Id);
		var o = go.AddComponent<TextEntity>();
		o.Initialize(font, room, data);
		return o;
	}

	public void AppendText(string text)
	{
		Text += text;
	}

	// --- Private ---

	// The model's "#rrggbb"; black if it can't be read.
	private static Color ParseColor(string color)
	{
		int rgb;
		if (string.IsNullOrEmpty(color) || !int.TryParse(color.TrimStart('#'), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb))
		{
			return Color.black;
		}
		// The casts keep the low byte of each shift: "#ff8000" gives 0xFF8000, so red 0xFF, green
		// 0x80, blue 0x00, always opaque.
		return new Color32((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, 255);
	}

	private void Initialize(SpriteFont font, Room room, TextModel data)
	{
		// The box comes first because most setters below write straight to it.
		textBox = TextBox.Create(font, false);
		textBox.transform.parent = transform;
		textBox.transform.localPosition = Vector3.zero;

		// Models without a scriptable extension get no script, so taps on them run nothing.
		Script = data.Extension is ScriptableExtension ?  ((ScriptableExtension)data.Extension).Script : null;
		Room = room;
		Id = data.Id;
		Name = data.Localizable ? Room.GameManager.State.Static.GetString(data.NameOrId) : data.NameOrId;
		X = data.X;
		Y = data.Y;
		FinalX = X;
		FinalY = Y;
		Parallax = data.Parallax;
		Width = data.Width;
		Height = data.Height;
		Interactive = data.Interactive;
		Visible = data.Visible;
		Draggable = data.Draggable;
		Thickness = data.Thickness;

		// For example FontSize 20 and LineSpacing 4 give 24 / 20 = 1.2; a zero size falls back to
		// 1.
		textBox.FontSize = data.FontSize;
		// The model spaces lines by room pixels, the box by a factor of the font size.
		textBox.LineSpacing = data.FontSize > 0 ? (data.FontSize + data.LineSpacing) / data.FontSize : 1;
		textBox.Color = ParseColor(data.Color);
		textBox.WordWrap = data.Multiline;
		// The model's alignments have the same values as the GUI's.
		textBox.HorizontalAlignment = (HorizontalAlignment)(int)data.HorizontalAlignment;
		textBox.VerticalAlignment = (VerticalAlignment)(int)data.VerticalAlignment;
		// A localizable model's text is a string key.
		Text = data.Localizable ? Room.GameManager.State.Static.GetString(data.Text) : data.Text;
	}
}
