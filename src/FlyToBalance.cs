/*
 * Plays a burst of icons that scatter from this object's origin and then fly to a screen point.
 * Init clones the item image count times and gives each clone a DOTween sequence of a scatter move
 * and a curved return. It fires the callback when the first icon lands and counts every landing.
 * Update destroys the object once all icons have landed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class FlyToBalance : MonoBehaviour
{
    List<Vector2>  scatteredLocation = new List<Vector2>();
    List<Image> images =new List<Image>();
    private List<Sequence> sequences = new List<Sequence>();
    
    private float flyTime1 = .3f;
    private float flyTime2 = .3f;
    private Sprite sprite;
    /// <summary>
    /// 飞行分段数量
    /// </summary>
    private int segCount;
    /// <summary>
    /// 飞行完成段数
    /// </summary>
    private int flyFinishCount = 0;
    
    public AnimationCurve animationCurve;
    public Image item;
    
    public void Init(Vector2 screenPos,Action onCallBack,Sprite sprite = null ,int count = 8, int dispersion = 1)
    {
        this.sprite = sprite;
        this.segCount = count;
        item.sprite = sprite != null ? sprite : this.item.sprite;
        
        for (var i = 0; i < count; i++)
        {
            var newImage = Instantiate(item, transform);
            images.Add(newImage);
            newImage.gameObject.SetActive(true);
        }
        
        //计算散开位置
        float segment = 360f / count * Mathf.Deg2Rad;
        List<Vector2> directions = new List<Vector2>(count);

        float minAngle = 0;
        float maxAngle = 0;

        for (int i = 0; i < count; i++)
        {
            maxAngle = segment * i;
            float angle = Random.Range(minAngle, maxAngle);
            // The unit direction times dispersion is the scatter target in anchored units; a
            // dispersion of 1 moves each icon one unit.
            Vector2 direction = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle))*dispersion;
            directions.Add(direction);
            minAngle = maxAngle;
        }

        //计算飞回位置
        var uiCamera = gameObject.GetComponentInParent<Canvas>().worldCamera;
        Vector2 endPos;
        // The end point is the screen point expressed in this object's own rect, the space the
        // clones' anchored positions use.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, screenPos, uiCamera, out endPos);

        for (int i = 0; i < count; i++)
        {
            //初步飞散
            Tweener t1 = images[i].rectTransform.DOAnchorPos(directions[i],flyTime1);
            //飞回 使用动画曲线
            Tweener t2 = images[i].rectTransform.DOAnchorPos(endPos,flyTime2).SetEase(animationCurve); 
            //插入动画
            sequences.Add(DOTween.Sequence());
            sequences[i].Append(t1);
            sequences[i].Append(t2);
            //监听第一段动画播放完成 执行结算动画

            if (onCallBack != null && i == 0)
            {
                t2.onComplete += () =>
                {
                    if (this)
                    {
                        onCallBack?.Invoke();
                    }
                };    
            }

            t2.onComplete += () =>
            {
                if (this)
                {
                    flyFinishCount++;
                }
            };
        }
    }

    private void Update()
    {
        // Init has to run before the first Update; otherwise both counts are 0 and the object is
        // destroyed at once, as it also is for a count of 0.
        if (segCount <= flyFinishCount)
        {
            Destroy(this.gameObject);
        }
    }
}
