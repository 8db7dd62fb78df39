/*
 * Builds a GUI rendered by its own orthographic camera and converts between fractions of the view,
 * world units and screen pixels. Create sets up the camera before adding Gui, so Awake already
 * sees an orthographicSize of 512, which gives a view 1024 units tall. Awake then sizes the root
 * window to the whole view.
 */
using UnityEngine;

[RequireComponent(typeof (Camera))]
public class Gui : MonoBehaviour
{
    private GuiContainer window;

    public Vector2 MousePosition
    {
        get
        {
            // The cursor goes from screen to world space and then into the window's local space;
            // negating y makes y grow downward.
            Vector3 v = window.transform.InverseTransformPoint(camera.ScreenToWorldPoint(Input.mousePosition));
            return new Vector2(v.x, -v.y);
        }
    }

    public GuiContainer Window
    {
        get { return window; }
    }

    public GuiTranslation GuiTranslation { get; set; }

    public static Gui Create()
    {
        var gameObject = new GameObject("Gui");
        var camera = gameObject.AddComponent<Camera>();
        camera.orthographicSize = 512.0f;
        camera.isOrthoGraphic = true;
        camera.nearClipPlane = 0.1f;
        camera.farClipPlane = 5000.0f;
        camera.depth = 0.0f;
        // Clearing only depth lets this camera draw the GUI over whatever earlier cameras
        // rendered.
        camera.clearFlags = CameraClearFlags.Depth;

        return gameObject.AddComponent<Gui>();
    }

    public Rect AbsoluteToRelative(Rect rectangle)
    {
        // With aspect 1.5, vsize is 1024 and hsize is 1536, so an absolute x of 768 becomes 0.5.
        float vsize = (camera.orthographicSize*2.0f);
        float hsize = (vsize*camera.aspect);

        return new Rect(
            rectangle.x/hsize,
            rectangle.y/vsize,
            rectangle.width/hsize,
            rectangle.height/vsize);
    }

    public Vector2 AbsoluteToRelative(Vector2 position)
    {
        float vsize = (camera.orthographicSize*2.0f);
        float hsize = (vsize*camera.aspect);

        return new Vector2(
            position.x/hsize,
            position.y/vsize);
    }

    public float H2V(float size)
    {
        return (size*camera.aspect);
    }

    public float PixelToAbsolute(float pixel)
    {
        float vsize = (camera.orthographicSize*2.0f);
        // On a screen 768 pixels tall, one pixel is 1024/768, about 1.33 units.
        return (pixel*vsize/Screen.height);
    }

    public Rect RelativeToAbsolute(Rect rectangle)
    {
        float vsize = (camera.orthographicSize*2.0f);
        float hsize = (vsize*camera.aspect);

        // Origins are floored and sizes ceiled, so the result snaps to whole units without
        // shrinking.
        return new Rect(
            Mathf.Floor(rectangle.x*hsize),
            Mathf.Floor(rectangle.y*vsize),
            Mathf.Ceil(rectangle.width*hsize),
            Mathf.Ceil(rectangle.height*vsize));
    }

    public Vector2 RelativeToAbsolute(Vector2 position)
    {
        float vsize = (camera.orthographicSize*2.0f);
        float hsize = (vsize*camera.aspect);

        return new Vector2(
            Mathf.Floor(position.x*hsize),
            Mathf.Floor(position.y*vsize));
    }

    private void Awake()
    {
        float vsize = (camera.orthographicSize*2.0f);
        float hsize = (vsize*camera.aspect);
        float distanceToView = 100.0f;

        window = GuiContainer.Create(this);
        window.name = "Window";
        // Puts the window's corner at the view's top-left, plus a half-unit offset, 100 units into
        // the clip range.
        window.Position = new Vector3(
            (-hsize/2.0f)-0.5f,
            (vsize/2.0f)+0.5f,
            distanceToView);
        window.Width = hsize;
        window.Height = vsize;
    }

    public void Localize(string language)
    {
        window.Localize(language);
    }
}
