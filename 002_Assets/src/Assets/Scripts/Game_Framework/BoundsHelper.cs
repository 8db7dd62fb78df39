using UnityEngine;

/// <summary>
/// Layout arithmetic on GUI rectangles (x, y from the top-left, y down).
/// Every method is also an extension of Rect, so layouts can be chained.
/// </summary>
public static class BoundsHelper
{
    /// <summary>
    /// The rectangle of one cell of a grid laid over the bounds, counted row by row.
    /// </summary>
    public static Rect Cell(this Rect bounds, int cols, int rows, int index)
    {
        return Cell(bounds, cols, rows, index % cols, index / cols);
    }

    public static Rect Cell(this Rect bounds, int cols, int rows, int col, int row)
    {
        float width = bounds.width / cols;
        float height = bounds.height / rows;

        return new Rect(bounds.x + col * width, bounds.y + row * height, width, height);
    }

    /// <summary>
    /// The rectangle covering <paramref name="count"/> cells of the grid, from the cell <paramref name="first"/> on.
    /// </summary>
    public static Rect Cells(this Rect bounds, int cols, int rows, int first, int count)
    {
        Rect a = Cell(bounds, cols, rows, first);
        Rect b = Cell(bounds, cols, rows, first + count - 1);

        return Rect.MinMaxRect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.xMax, b.xMax), Mathf.Max(a.yMax, b.yMax));
    }

    /// <summary>
    /// Places a content of the given size in the bounds: scaled to fit (BestFit), to cover (FullFit),
    /// stretched (Fill), scaled to the bounds' height or width and aligned (FitHeight*, FitWidth*),
    /// or kept at its size and aligned (TopLeft .. BottomRight). The result is then scaled by
    /// <paramref name="scale"/> about the same alignment.
    /// </summary>
    public static Rect Fit(this Rect bounds, Vector2 size, FitType type = FitType.BestFit, float scale = 1.0f)
    {
        float width = size.x;
        float height = size.y;
        float horizontal = 0.5f;
        float vertical = 0.5f;

        switch (type)
        {
            case FitType.BestFit:
            case FitType.FullFit:
                float scaleX = size.x > 0 ? bounds.width / size.x : 0;
                float scaleY = size.y > 0 ? bounds.height / size.y : 0;
                float factor = type == FitType.BestFit ? Mathf.Min(scaleX, scaleY) : Mathf.Max(scaleX, scaleY);
                width = size.x * factor;
                height = size.y * factor;
                break;
            case FitType.Fill:
                width = bounds.width;
                height = bounds.height;
                break;
            case FitType.FitHeightLeft:
            case FitType.FitHeightCenter:
            case FitType.FitHeightRight:
                height = bounds.height;
                width = size.y > 0 ? size.x * bounds.height / size.y : 0;
                horizontal = (type - FitType.FitHeightLeft) / 2.0f;
                break;
            case FitType.FitWidthTop:
            case FitType.FitWidthMiddle:
            case FitType.FitWidthBottom:
                width = bounds.width;
                height = size.x > 0 ? size.y * bounds.width / size.x : 0;
                vertical = (type - FitType.FitWidthTop) / 2.0f;
                break;
            default:
                int anchor = type - FitType.TopLeft;
                horizontal = (anchor % 3) / 2.0f;
                vertical = (anchor / 3) / 2.0f;
                break;
        }

        width *= scale;
        height *= scale;

        return new Rect(
            bounds.x + (bounds.width - width) * horizontal,
            bounds.y + (bounds.height - height) * vertical,
            width,
            height);
    }

    public static Rect Padding(this Rect bounds, float padding)
    {
        return Padding(bounds, padding, padding, padding, padding);
    }

    public static Rect Padding(this Rect bounds, float horizontal, float vertical)
    {
        return Padding(bounds, horizontal, horizontal, vertical, vertical);
    }

    public static Rect Padding(this Rect bounds, float left, float right, float top, float bottom)
    {
        return Rect.MinMaxRect(bounds.x + left, bounds.y + top, bounds.xMax - right, bounds.yMax - bottom);
    }

    /// <summary>
    /// Padding given as fractions of the bounds' width (left, right) and height (top, bottom).
    /// </summary>
    public static Rect PaddingRelative(this Rect bounds, float padding)
    {
        return PaddingRelative(bounds, padding, padding, padding, padding);
    }

    public static Rect PaddingRelative(this Rect bounds, float horizontal, float vertical)
    {
        return PaddingRelative(bounds, horizontal, horizontal, vertical, vertical);
    }

    public static Rect PaddingRelative(this Rect bounds, float left, float right, float top, float bottom)
    {
        return Padding(bounds, bounds.width * left, bounds.width * right, bounds.height * top, bounds.height * bottom);
    }

    public static Rect Translate(this Rect bounds, Vector2 offset)
    {
        return Translate(bounds, offset.x, offset.y);
    }

    public static Rect Translate(this Rect bounds, float x, float y)
    {
        return new Rect(bounds.x + x, bounds.y + y, bounds.width, bounds.height);
    }
}
