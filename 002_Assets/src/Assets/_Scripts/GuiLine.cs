/*
 * Draws a single straight segment through a two-point LineRenderer attached to the GUI object. All
 * lines share one lazily created material, and SetLine converts GUI points into the renderer's
 * local space.
 */
using EasyScript;
using UnityEngine;

public class GuiLine : GuiObject
{
    /// <summary>
    /// Shared by every GuiLine and created on the first access to LineMaterial.
    /// </summary>
    private static Material lineMaterial;
    
    public Color Color
    {
        set
        {
            LineRenderer.SetColors(value, value);
        }
    }
    
    public Material LineMaterial
    {
        get
        {
            if (lineMaterial == null)
            {
                lineMaterial = new Material(Shader.Find("LineShader"));
            }
            return lineMaterial;
        }
    }
    
    public LineRenderer LineRenderer { get; private set; }
    
    public float Thickness
    {
        set
        {
            LineRenderer.SetWidth(value, value);
        }
    }
    
    // Static Methods ------------------------------------------------------
    
    public static GuiLine Create(Gui layer)
    {
        GameObject lineObject = new GameObject("GuiLine");
        
        GuiLine line = lineObject.AddComponent<GuiLine>();
        line.InitializeGuiLine(layer);
        
        return line;
    }
    
    // Public Methods ------------------------------------------------------
    
    public void SetLine(Vector2 start, Vector2 end)
    {
        // Negates y, so a GUI point with y growing downward lands below the object's origin in
        // local space.
        LineRenderer.SetPosition(0, new Vector3(start.x, -start.y, 0.0f));
        LineRenderer.SetPosition(1, new Vector3(end.x, -end.y, 0.0f));
    }
    
    // Protected Methods ---------------------------------------------------
    
    protected void InitializeGuiLine(Gui layer)
    {
        InitializeGuiObject(layer, false);
        
        LineRenderer = gameObject.AddComponent<LineRenderer>();
        // Positions are local, so the segment moves with the object's transform.
        LineRenderer.useWorldSpace = false;
        LineRenderer.sharedMaterial = LineMaterial;
        LineRenderer.SetVertexCount(2);
        
        // Both points start at the origin, so nothing is visible until SetLine is called.
        LineRenderer.SetPosition(0, Vector3.zero);
        LineRenderer.SetPosition(1, Vector3.zero);
    }
}
