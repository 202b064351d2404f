/*
 * Removes the panel by destroying its own GameObject in ClickClose.
 */
using UnityEngine;
using UnityEngine.UI;

public class RightAgePanel : MonoBehaviour
{
    public void ClickClose()
    {
        Object.Destroy(this.gameObject);
    }
}
