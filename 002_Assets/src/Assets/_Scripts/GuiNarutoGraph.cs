using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A radar graph of values 0..1 (a NarutoGraph) filling the GUI object's bounds.
/// </summary>
public class GuiNarutoGraph : GuiObject
{
    private NarutoGraph graph;

    /// <summary>
    /// The tips of the graph's axes, in the units of the object's parent.
    /// </summary>
    public IEnumerable<Vector2> Corners
    {
        get { return graph.Corners.Select(corner => ToGui(corner)); }
    }

    /// <summary>
    /// The points of the values on the axes, in the units of the object's parent.
    /// </summary>
    public IEnumerable<Vector2> InnerCorners
    {
        get { return graph.InnerCorners.Select(corner => ToGui(corner)); }
    }

    public static GuiNarutoGraph Create(Gui layer, IList<float> values)
    {
        GameObject graphObject = new GameObject("GuiNarutoGraph");

        GuiNarutoGraph guiGraph = graphObject.AddComponent<GuiNarutoGraph>();
        guiGraph.InitializeGuiObject(layer, false);
        guiGraph.graph = NarutoGraph.Create(values);
        guiGraph.graph.transform.parent = guiGraph.transform;
        guiGraph.OnSizeChanged();

        return guiGraph;
    }

    // The graph is drawn on a unit circle (y up) centred in the bounds and scaled to them.
    protected override void OnSizeChanged()
    {
        graph.transform.localPosition = new Vector3(Width / 2, -Height / 2, 0);
        graph.transform.localScale = new Vector3(Width / 2, Height / 2, 1);
    }

    private Vector2 ToGui(Vector2 corner)
    {
        return new Vector2(X + (1 + corner.x) * Width / 2, Y + (1 - corner.y) * Height / 2);
    }
}
