/*
 * Base for entities whose Bounds use explicit Width and Height, not sprite size.
 */
using EasyScript;
using Obrerix.Model;
using UnityEngine;

public abstract class AreaRoomEntity : RoomEntity
{
	public override Rect Bounds
	{
		get
		{
			return new Rect(X,Y,Width,Height);
		}
	}
	public abstract float Height { get; set; }
	public abstract float Width { get; set; }
}
