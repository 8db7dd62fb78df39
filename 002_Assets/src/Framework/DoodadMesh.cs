/*
 * Loads a 3D model prefab from the Models resources folder and plays its animation clips, parented
 * under a given transform and sized to a sprite's box. ChangeAnimation parses an id of the form
 * mesh, animation or mesh_animation, rebuilds the model when the mesh differs, and cross-fades to
 * the chosen clip. The current mesh and clip names are kept so FullAnimationId can report them as
 * one id, and Destroy clears them along with the instance.
 */
using System;
using UnityEngine;

public class DoodadMesh : IHasAnimation
{
	private Animation animation;

	private string currentAnimationId;

	private string currentMeshId;

	private GameObject gameObject;

	private float height;

	private Transform parent;

	private float width;

	private float zOffset, xOffset, yOffset;

	public DoodadMesh(Transform parent, float width, float height, float zOffset, float xOffset, float yOffset)
	{
		ChangePosition(parent, width, height, zOffset, xOffset, yOffset);
	}

	#region IHasAnimation implementation

	void IHasAnimation.ChangeAnimation(string id)
	{
		ChangeAnimation(id);
	}

	#endregion

	public string FullAnimationId
	{
		get
		{
			if(String.IsNullOrEmpty(currentAnimationId))
				return currentMeshId;
			return currentMeshId + "_" + currentAnimationId;
		}
	}

	public bool IsValid
	{
		get
		{
			// Usable only with an Animation component that has at least one clip and a default
			// clip.
			return (gameObject != null) && (animation != null) && (animation.GetClipCount() > 0) && (animation.clip != null);
		}
	}

	/// <summary>
	/// Returns the chosen clip's length in seconds, or 0 when no clip can be played.
	/// </summary>
	public float ChangeAnimation(string modelAnimationId)
	{	
		if(String.IsNullOrEmpty(modelAnimationId))
			return 0.0f;

		// Now, mesh animation Id can have three cases
		// Case 1) <mesh>_<animation>
		// Case 2) <animation> -> mesh will be just remain
		// Case 3) <mesh> -> animation will be "default"

		//Divide mesh and animation id to play
		string[] parts = modelAnimationId.Split(new Char[]{'_'}, StringSplitOptions.RemoveEmptyEntries);

		// there can only be two cases. String with some underbar or not.
		if((parts.Length != 1) && (parts.Length != 2))
		{
			// Example: "a_b_c" gives three parts and "_" gives none; both return 0 without
			// touching state.
			return 0.0f;
		}
			
		string mesh = null;
		string id = null;

		if(parts.Length == 1)
		{
			// Case 2 and 3
			if(currentMeshId != null)
			{
				// Case 2
				mesh = currentMeshId;
				// A single word names an animation on the current mesh if one is loaded, otherwise
				// a mesh to show with its default clip.
				id = parts[0];
			}
			else
			{
				// Case 3
				mesh = parts[0];
			}

		}
		else if(parts.Length == 2)
		{
			// Case 1
			mesh = parts[0];
			id = parts[1];
		}

		if(id == "default")
		{
			id = null;
		}

		// Must have mesh. MUST HAVE.
		if(String.IsNullOrEmpty(mesh))
			return 0.0f;
				 

		if(gameObject == null || currentMeshId != mesh)
		{
			RebuildModel(mesh);
		}

		if(!IsValid)
		{
			// A missing prefab or a model without clips is destroyed, so the next call rebuilds
			// from scratch.
			Destroy();
			return 0.0f;
		}

		AnimationClip anim;
		if(String.IsNullOrEmpty(id))
		{
			anim = animation.clip;
		}
		else
		{
			AnimationClip value = animation.GetClip(id);
			if(value != null)
			{
				anim = value;
			}
			else
			{
				anim = animation.clip;
			}
		}

		currentMeshId = mesh;
		currentAnimationId = null;

		if(anim != null)
		{
			currentAnimationId = anim.name;
			// Example: "chair_sit" loads mesh chair, plays clip sit, and FullAnimationId then
			// reads "chair_sit".
			animation.CrossFade(anim.name);
			return anim.length;
		}
		return 0.0f;
	}

	public string GetCurrentAnimationId()
	{
		return FullAnimationId;
	}

	public GameObject AnimationGameObject
	{
		get
		{
			return gameObject;
		}
	}

	public void ChangePosition(Transform parent, float width, float height, float zOffset, float xOffset, float yOffset)
	{
		this.parent = parent;
		this.width = width;
		this.height = height;
		this.zOffset = zOffset;
		this.xOffset = xOffset;
		this.yOffset = yOffset;
		UpdatePosition();
	}

	public void Destroy()
	{
		if(gameObject != null)
		{
			UnityEngine.Object.Destroy(gameObject.gameObject);
			gameObject = null;
			animation = null;
			currentMeshId = null;
			currentAnimationId = null;
		}
	}

	// Build mesh model
	private void RebuildModel(string model)
	{
		Destroy();

		var original = Resources.Load<GameObject>("Models/"+model);
		if(original == null)
			return;
		gameObject = (GameObject)UnityEngine.Object.Instantiate(original);

		gameObject.name = model;
		animation = gameObject.GetComponentInChildren<Animation>();
		UpdatePosition();
	}

	private void UpdatePosition()
	{
		if(gameObject == null)
			return;

		gameObject.transform.parent = parent;
		// The model is centred in a width by height box hanging down from the parent origin and
		// scaled uniformly by height; width 4, height 2 with zero offsets gives position (2, -1,
		// 0) and scale 2.
		gameObject.transform.localPosition = new Vector3(width / 2.0f + xOffset, -height / 2.0f + yOffset, zOffset);
		gameObject.transform.localScale = new Vector3(height, height, height);
	}
}
