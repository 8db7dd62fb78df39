/*
 * Common base for room objects: an id, owning room, optional script and logical position, with
 * subclasses mapping the final position onto their visual.
 */
using System;
using EasyScript;
using Obrerix.Model;
using UnityEngine;

public abstract class RoomEntity : MonoBehaviour
{
	public string Id { get; protected set; }
	public Room Room { get; protected set; }
	public EasyProgram Script { get; protected set; }
	public abstract Rect Bounds { get; }
	public abstract bool Draggable { get; set; }
	public abstract bool Interactive { get; set; }
	public abstract string Name { get; set; }
	public abstract bool Visible { get; set; }
	public abstract float X { get; set; }
	public abstract float Y { get; set; }
	public abstract float Thickness { get; set; }
	protected float Parallax { get; set; }
	protected abstract float FinalX { get; set; }
	protected abstract float FinalY { get; set; }

	public bool Intersecting(RoomEntity other)
	{
		return this.Bounds.Overlaps(other.Bounds);
	}

	private void LateUpdate()
	{
		UpdateParallax();
	}

	private void UpdateParallax()
	{
		// Each frame the visual shifts by (1 - Parallax) times the camera position: parallax 1
		// keeps X as is, while 0.5 with the camera at 100 adds 50.
		FinalX = X + (1 - Parallax)*Room.GameManager.Camera.HorizontalPosition;
		FinalY = Y + (1 - Parallax)*Room.GameManager.Camera.VerticalPosition;
	}
}
