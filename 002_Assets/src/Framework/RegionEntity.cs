/*
 * An invisible rectangular room area backed by a RegionSprite: Create builds the game object and
 * copies position, size, flags and name from the region model. Width, Height, Interactive and
 * final position pass through to the region sprite.
 */
using EasyScript;
using Obrerix.Model;
using UnityEngine;

public class RegionEntity : AreaRoomEntity
{
	private RegionSprite regionSprite;

	public override bool Draggable { get; set; }

	public override float Height
	{
		get
		{
			return regionSprite.Height;
		}
		set
		{
			regionSprite.Height = value;
		}
	}

	public override float Thickness { get; set; }

	public override bool Interactive
	{
		get
		{
			return regionSprite.Interactive;
		}
		set
		{
			regionSprite.Interactive = value;
		}
	}

	public override string Name { get; set; }

	public override bool Visible
	{
		get
		{
			// Regions are never drawn: Visible always reads false and assignments, including the
			// one during initialization, are discarded.
			return false;
		}
		set
		{
		}
	}

	public override float Width
	{
		get
		{
			return regionSprite.Width;
		}
		set
		{
			regionSprite.Width = value;
		}
	}

	public override float X { get; set; }
	public override float Y { get; set; }

	// --- Protected ---
	protected override float FinalX
	{
		get
		{
			return regionSprite.X;
		}
		set
		{
			regionSprite.X = value;
		}
	}

	protected override float FinalY
	{
		get
		{
			return regionSprite.Y;
		}
		set
		{
			regionSprite.Y = value;
		}
	}

	public static RegionEntity Create(Room room, RegionModel data)
	{
		GameObject go = new GameObject(data.Id);
		var o = go.AddComponent<RegionEntity>();
		o.Initialize(room, data);
		return o;
	}

	// --- Private ---
	private void Initialize(Room room, RegionModel data)
	{
		// The region sprite must exist before Width, Height and Interactive are set below, since
		// they write through to it.
		regionSprite = RegionSprite.Create(gameObject);
		Script = data.Extension is ScriptableExtension ?  ((ScriptableExtension)data.Extension).Script : null;
		Room = room;
		Id = data.Id;
		// Names come from the string table when the model is localizable.
		Name = data.Localizable ? Room.GameManager.State.Static.GetString(data.NameOrId) : data.NameOrId;
		X = data.X;
		Y = data.Y;
		Parallax = data.Parallax;
		Width = data.Width;
		Height = data.Height;
		Interactive = data.Interactive;
		Visible = data.Visible;
		Draggable = data.Draggable;
		Thickness = data.Thickness;
	}
}
