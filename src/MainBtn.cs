/*
 * Holds a button root that plays its scale animation and reveals its child, and an empty button
 * component.
 */
using UnityEngine;
using UnityEngine.UI;
using Ohayoo.RDCenter;

public class BtnRootItem : MonoBehaviour
{
    public Animator animator;
    public GameObject child;

    protected string suofangAnimator = "Ani_ty_suofang";
    
    void Awake()
    {
        // Falls back to an Animator on the same object when none is assigned.
        if (animator == null)
        {
            animator = this.GetComponent<Animator>();
        }
    }

    public void ShowItem()
    {
        animator.Play(suofangAnimator);
        child.SetActive(true);
    }
}

public class LeafletsBtnItem : MonoBehaviour
{
    private void OnEnable()
    {
    }
}
