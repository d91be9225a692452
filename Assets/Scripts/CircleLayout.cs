/*
 * Lays out this element's active children along an arc of a circle centred on their anchors, one
 * fixed angle apart, with the arc centred at the bottom (270°) or the top (90°). Setting
 * CircleRadius or DownDir through its property re-lays the children out at once; changing
 * mIntervalAngel needs a SetPosition call.
 */
using System.Collections.Generic;
using YoukiaUnity.App;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI;

/// <summary>
/// 圆
/// </summary>
public class CircleLayout : MonoSwitch
{
    #region  属性

     /// <summary>
     /// 半径
     /// </summary>
    float mCircleRadius ;
    public float CircleRadius
    {
        get
        {
            return mCircleRadius;
        }
        set
        {
            mCircleRadius = value;
            SetPosition();
        }
    }

    /// <summary>
    /// 间隔角度
    /// </summary>
    public float mIntervalAngel = 30.0f;

    /// <summary>
    /// 方向
    /// </summary>
    bool mDownDir = true;
    public bool DownDir
    {
        get
        {
            return mDownDir;
        }
        set
        {
            mDownDir = value;
            SetPosition();
        }
    }

    #endregion
    #region  初始化
    public override void OnAwake()
    {
        base.OnAwake();
        // The radius defaults to half the rect width, so the children sit on the circle inscribed
        // in the element's width.
        mCircleRadius = GetComponent<RectTransform>().rect.width/2;
    }

    protected override void Initialization()
    {
        base.Initialization();    
        SetPosition();
    }

   public void SetPosition()
   {
       List<RectTransform> elems = GetActiveChildren();
       var angelArea = mIntervalAngel * (elems.Count - 1);
       // Centres the arc on 270° or 90°: with 3 children and 30° spacing the span is 60°, so the
       // downward angles are 240°, 270° and 300°. A single child sits straight below or above the
       // centre.
       float startAngel = mDownDir ? (270f - angelArea / 2) : (90f - angelArea / 2);
       for (int i = 0; i < elems.Count; ++i)
       {
           float radian = (startAngel + i * mIntervalAngel) * Mathf.PI / 180;
           // Angles start at the positive x axis and grow counter-clockwise. Positions are
           // relative to each child's anchor.
           elems[i].anchoredPosition = new Vector2(mCircleRadius * Mathf.Cos(radian), mCircleRadius * Mathf.Sin(radian));
       }
   }

   List<RectTransform> GetActiveChildren()
   {
       List <RectTransform> elems = new List<RectTransform>();
       foreach (Transform child in transform)
       {
           if (child.gameObject.activeSelf)
           {
               elems.Add(child.GetComponent <RectTransform>());
           }
       }

       return elems;
   }
    #endregion
}
