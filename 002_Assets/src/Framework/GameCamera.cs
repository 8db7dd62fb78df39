using System.Collections;
using UnityEngine;

/// <summary>
/// The orthographic camera looking at the room. Positions are in room units, y down, and name
/// the top left corner of the view: the view is as high as the room and can scroll sideways
/// (and down, on a screen taller than the room) within the range the room gives.
/// </summary>
public class GameCamera : MonoBehaviour
{
    // Depth of each room entity (Room.Spacing), so the far plane reaches the background.
    private const float EntitySpacing = 1.0f;

    private Camera view;
    private Rect range;
    private float distance = 1.0f;
    private int entityCount;
    private Vector2 position;

    public bool IsScrollable { get; set; }

    // Scroll offsets used by the parallax of the entities.
    public float HorizontalPosition
    {
        get { return position.x; }
    }

    public float VerticalPosition
    {
        get { return position.y; }
    }

    // Room units per screen pixel.
    public float UnitsPerPixel
    {
        get { return view.orthographicSize * 2.0f / Screen.height; }
    }

    private float ViewWidth
    {
        get { return ViewHeight * view.aspect; }
    }

    private float ViewHeight
    {
        get { return view.orthographicSize * 2.0f; }
    }

    public static GameCamera Create(Transform parent)
    {
        var gameObject = new GameObject("GameCamera");
        gameObject.transform.parent = parent;
        gameObject.AddComponent<Camera>();
        return gameObject.AddComponent<GameCamera>();
    }

    // Makes room for the given number of entities between the camera and the background.
    public void AdjustDepth(int count)
    {
        entityCount = count;
        UpdateClipPlanes();
    }

    public float GetX()
    {
        return position.x;
    }

    public float GetY()
    {
        return position.y;
    }

    public IEnumerator MoveTo(float x, float y, float speed)
    {
        var target = Clamp(new Vector2(x, y));

        while (position != target) {
            Place(Vector2.MoveTowards(position, target, speed * Time.deltaTime));
            yield return null;
        }
    }

    // Scrolls the view by a drag of the given screen pixels (y up), if the room scrolls.
    public void Pan(Vector2 screenDelta)
    {
        if (!IsScrollable) {
            return;
        }

        var scale = UnitsPerPixel;
        SetPosition(position.x - screenDelta.x * scale, position.y + screenDelta.y * scale);
    }

    public void SetPosition(float x, float y)
    {
        Place(Clamp(new Vector2(x, y)));
    }

    // The room's rectangle, the view can't leave it; the camera stands depth units before it.
    public void SetRange(float x, float y, float width, float height, float depth)
    {
        range = new Rect(x, y, width, height);
        distance = depth;
        UpdateClipPlanes();
        SetPosition(x, y);
    }

    // Fits the room's height to the screen.
    public void SetSize(float roomHeight)
    {
        view.orthographicSize = roomHeight / 2.0f;
    }

    private void Awake()
    {
        view = GetComponent<Camera>();
        view.isOrthoGraphic = true;
        // Under the GUI camera (depth 0), which draws over it.
        view.depth = -1.0f;
        view.orthographicSize = Screen.height / 2.0f;
        UpdateClipPlanes();
    }

    // Keeps the view inside the range; a range smaller than the view stays centred.
    private Vector2 Clamp(Vector2 p)
    {
        return new Vector2(
            ClampAxis(p.x, range.x, range.width, ViewWidth),
            ClampAxis(p.y, range.y, range.height, ViewHeight));
    }

    private static float ClampAxis(float value, float start, float length, float viewLength)
    {
        if (length <= viewLength) {
            return start + (length - viewLength) / 2.0f;
        }
        return Mathf.Clamp(value, start, start + length - viewLength);
    }

    private void Place(Vector2 p)
    {
        position = p;
        transform.localPosition = new Vector3(p.x + ViewWidth / 2.0f, -(p.y + ViewHeight / 2.0f), -distance);
    }

    private void UpdateClipPlanes()
    {
        view.nearClipPlane = 0.1f;
        view.farClipPlane = distance + (entityCount + 1) * EntitySpacing + 1.0f;
    }
}
