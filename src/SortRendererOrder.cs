using UnityEngine;

/// <summary>
/// Keeps a renderer (a sprite or a particle system) drawn just above the canvas it sits in:
/// its sorting order is the parent canvas's plus an offset. The tutorial turns it off while it
/// moves the object into its own layer.
/// </summary>
public class SortRendererOrder : MonoBehaviour
{
    public int orderOffset = 1;

    private void LateUpdate()
    {
        Canvas canvas = GetComponentInParent<Canvas>();
        Renderer render = GetComponent<Renderer>();
        if (canvas != null && render != null)
        {
            render.sortingOrder = canvas.sortingOrder + orderOffset;
        }
    }
}
