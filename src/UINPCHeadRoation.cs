/*
 * Spins the attached RectTransform around z at one full turn every two seconds while enabled.
 * OnEnable resets the angle and starts an endless linear DOTween rotation, and OnDisable kills it.
 */
using UnityEngine;
using DG.Tweening;

public class UINPCHeadRoation : MonoBehaviour
{
    private RectTransform rectTransform;
    private Tweener tweener;
    private Vector3 _vec3 = new Vector3(0, 0, 360);
    
    private void OnEnable()
    {
        rectTransform = transform as RectTransform;
        rectTransform.localRotation = Quaternion.Euler(Vector3.zero);
        tweener = rectTransform.DOLocalRotate(_vec3, 2f, RotateMode.FastBeyond360)
            .SetEase(Ease.Linear)
            .SetLoops(-1);
    }

    void OnDisable()
    {
        if (null != tweener && tweener.active)
        {
            tweener.Kill();
        }

        tweener = null;
    }
}
