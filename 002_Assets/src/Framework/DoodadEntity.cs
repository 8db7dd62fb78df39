using System;
using System.Collections;
using EasyScript;
using Obrerix.Model;
using UnityEngine;

/// <summary>
/// Always has a 2D sprite, which supplies Bounds, visibility and input state; a 3D mesh may replace
/// it on screen.
/// </summary>
public class DoodadEntity : RoomEntity, IHasAnimation
{
	private DoodadMesh model;

	private AnimatedSprite sprite;

	public GameObject AnimationGameObject
	{
		get
		{
			return gameObject;
		}
	}

	public bool Avatar3D { get; private set; }

	public override Rect Bounds
	{
		get
		{
			return new Rect(X,Y,sprite.ScaledWidth,sprite.ScaledHeight);
		}
	}

	public string DefaultMesh { get; private set; }

	public bool Doodad3D { get; private set; }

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

	public static DoodadEntity Create(Room room, DoodadModel data)
	{
		GameObject go = new GameObject(data.Id);
		var o = go.AddComponent<DoodadEntity>();
		o.Initialize(room, data);
		return o;
	}

	#region IHasAnimation implementation
	
	/// <summary>
	/// Both the mesh and the hidden sprite get the id, so the sprite's animation stays in step.
	/// </summary>
	public void ChangeAnimation(string id)
	{
		if(model != null)
		{
			model.ChangeAnimation(id);
		}
		sprite.PlayAnimation(id);
	}

	public string GetCurrentAnimationId()
	{
		// Even if 3D model is out of animations, it still exists.
		// So '_default' animation will have model running, but no animation on it
		return (model != null)? model.FullAnimationId : sprite.GetCurrentAnimation().Id;
	}

	// This is only used to check whether special clothes are stretching to full body
	// AnimationCheck.IsSpecialClothes
	public string GetCurrentAnimationIdForAvatar()
	{
		if(Avatar3D)
		{
			// if usual 3D mode, then model will have animation id.
			if(model != null)
			{
				// do not need to append mash default name to avatar, because it always has at least one animation.
				return model.FullAnimationId;
			}
			// if this is avatar, then mesh always exists, so use sprite animation id.
			string animation = sprite.GetCurrentAnimation().Id;

			// Should not be '<mesh>_<animation>' here, because that case is already handled by the code above.
			if(animation.Contains("_"))
			{
				return animation;
			}

			// A bare sprite id gets the default mesh as prefix, e.g. mesh "a" and animation "walk"
			// give "a_walk".
			return DefaultMesh + "_" + sprite.GetCurrentAnimation().Id;
		}
		return sprite.GetCurrentAnimation().Id;
	}

	public SpriteAnimations.SpriteAnimation GetSpriteAnimation(string id)
	{
		return sprite.GetAnimation(id);
	}

	// Used in UseWithDoodadScript
	public IEnumerator PlayAnimation(string id)
	{
		// Play mesh animation if only it is 3d model. else, play sprite animation
		if(model != null)
		{
			// The saved full id is restored after the returned clip length; a failed change
			// returns zero and restores at once.
			string currentAnimation = model.FullAnimationId;
			float duration = model.ChangeAnimation(id);
			yield return new WaitForSeconds(duration);
			model.ChangeAnimation(currentAnimation);
		}
		else
		{
			// If sprite animation exists and sprite animation is a timeline
			SpriteAnimations.SpriteAnimation anim = GetSpriteAnimation(id);
			// Only timeline animations are played and awaited; for any other type the current
			// animation is left as it is.
			if(anim != null && anim.AnimationType == SpriteAnimations.SpriteAnimationType.TimeLine)
			{
				var currentAnimation = sprite.GetCurrentAnimation();
				sprite.PlayAnimation(id);
				yield return sprite.WaitForAnimationEnd();
				sprite.PlayAnimation(currentAnimation);
			}
			// Do nothing if is GIF (or Loop)
			else
			{
				yield return null;
			}
		}
	}

	#endregion

	private void Initialize(Room room, DoodadModel data)
	{
		// Initialize to 2d Sprite
		sprite = AnimatedSprite.Create(gameObject, room.SpriteSheet, data.Animations, true, data.Localizable);

		// Optional initialization
		Script = data.Extension is ScriptableExtension ?  ((ScriptableExtension)data.Extension).Script : null;

		// Initialize 2d Sprite
		Room = room;
		Id = data.Id;
		Name = data.Localizable ? Room.GameManager.State.Static.GetString(data.NameOrId) : data.NameOrId;
		X = data.X;
		Y = data.Y;
		Parallax = data.Parallax;
		Scale = data.Scale;
		Interactive = data.Interactive;
		Visible = data.Visible;
		Draggable = data.Draggable;
		Thickness = data.Thickness;

		DefaultMesh = data.Model;
		// 3D needs the data flag, the global switch and a mesh name; if any is missing the doodad
		// stays sprite-only.
		Doodad3D = data.Doodad3D && Global.Enable3D && !String.IsNullOrEmpty(DefaultMesh);
		Avatar3D = data.Avatar3D && Global.Enable3D && !String.IsNullOrEmpty(DefaultMesh);
		if(Doodad3D)
		{
			// Hide 2d Sprite but show 3D Model.
			sprite.GetComponent<MeshRenderer>().enabled = false;

			// The mesh is sized from the sprite so both cover the same area. Closeup3D stretches
			// the height by 2.5, e.g. 100 becomes 250, which also scales the whole mesh.
			float width = sprite.ScaledWidth;
			float height = sprite.ScaledHeight;
			if(data.Closeup3D)
			{
				height *= 2.5f;
			}
			model = new DoodadMesh(transform, width, height, 0, 0, 0);
			// A bare mesh name with no mesh loaded yet selects that mesh and its default clip.
			model.ChangeAnimation(DefaultMesh);
		}
	}
}
