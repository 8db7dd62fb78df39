/*
 * A room button backed by an animated sprite: Create builds a game object, adds the component and
 * fills it from the button model. Touch press and entering play the "On" animation, while release,
 * cancel and leaving play "Off"; taps and drags do nothing here. Visibility, interactivity, scale
 * and final position pass straight through to the sprite.
 */
using EasyScript;
using Obrerix.Model;
using UnityEngine;

public class ButtonEntity : RoomEntity, InputHandler
{
	private AnimatedSprite sprite;

	public override Rect Bounds
	{
		get
		{
			// Bounds use the logical X and Y with the sprite's scaled size, not the sprite's
			// parallax-shifted position.
			return new Rect(X,Y,sprite.ScaledWidth,sprite.ScaledHeight);
		}
	}
	public override bool Draggable { get; set; }
	public override bool Interactive
	{
		get
		{
			return sprite.Interactive;
		}
		set
		{
			sprite.Interactive = value;
		}
	}
	public override string Name { get; set; }
	public float Scale
	{
		get
		{
			return sprite.Scale;
		}
		set
		{
			sprite.Scale = value;
		}
	}
	public override float Thickness { get; set; }
	public override bool Visible
	{
		get
		{
			return sprite.Visible;
		}
		set
		{
			sprite.Visible = value;
		}
	}
	public override float X { get; set; }
	public override float Y { get; set; }

	// --- Protected ---
	protected override float FinalX
	{
		get
		{
			return sprite.X;
		}
		set
		{
			sprite.X = value;
		}
	}

	protected override float FinalY
	{
		get
		{
			return sprite.Y;
		}
		set
		{
			sprite.Y = value;
		}
	}

	public static ButtonEntity Create(Room room, ButtonModel data)
	{
		GameObject go = new GameObject(data.Id);
		var o = go.AddComponent<ButtonEntity>();
		o.Initialize(room, data);
		return o;
	}

	#region InputHandler implementation
	
	public void OnTouchCancel()
	{
		sprite.PlayAnimation("Off");
	}
	
	public void OnTouchDrag(Vector2 amount)
	{
	}
	
	public void OnTouchPress()
	{
		sprite.PlayAnimation("On");
	}
	
	public void OnTouchRelease()
	{
		sprite.PlayAnimation("Off");
	}
	
	public void OnTouchTap()
	{
		
	}

	public void OnTouchEnter()
	{
		sprite.PlayAnimation("On");
	}

	public void OnTouchLeave()
	{
		sprite.PlayAnimation("Off");
	}
	
	#endregion
	
	// --- Private ---
	private void Initialize(Room room, ButtonModel data)
	{
		// The sprite must exist first, since Scale, Interactive and Visible below write through to
		// it.
		sprite = AnimatedSprite.Create(gameObject, room.SpriteSheet, data.Animations, true, data.Localizable);
		Script = data.Extension is ScriptableExtension ?  ((ScriptableExtension)data.Extension).Script : null;
		Room = room;
		Id = data.Id;
		// Localizable names are looked up in the static string table by NameOrId.
		Name = data.Localizable ? Room.GameManager.State.Static.GetString(data.NameOrId) : data.NameOrId;
		X = data.X;
		Y = data.Y;
		Parallax = data.Parallax;
		Scale = data.Scale;
		Interactive = data.Interactive;
		Visible = data.Visible;
		Draggable = data.Draggable;
		Thickness = data.Thickness;
	}
}
