/*
 * Scene MonoBehaviour base whose virtual click handler does nothing by default.
 */
using UnityEngine;

public class SceneObject : MonoBehaviour
{
    public virtual void OnClick(Vector2 pos)
    {
    }
}
