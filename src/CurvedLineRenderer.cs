using UnityEngine;

/// <summary>
/// The map's path line: one point a child transform, drawn through the LineRenderer on the same object.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class CurvedLineRenderer : MonoBehaviour
{
    private LineRenderer lineRenderer;

    void Start()
    {
        UpdateLine();
    }

    // Copies the children's positions (the curve's control points) into the line.
    public void UpdateLine()
    {
        if (lineRenderer == null)
            lineRenderer = GetComponent<LineRenderer>();
        if (lineRenderer == null)
            return;

        lineRenderer.positionCount = transform.childCount;
        for (int i = 0; i < transform.childCount; i++)
            lineRenderer.SetPosition(i, transform.GetChild(i).position);
    }

    // Shows the line when the path is reached (lit), hides it otherwise.
    public void SetLineState(bool isActive)
    {
        if (lineRenderer == null)
            lineRenderer = GetComponent<LineRenderer>();
        if (lineRenderer != null)
            lineRenderer.enabled = isActive;
    }
}
