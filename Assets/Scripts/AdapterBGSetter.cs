/*
 * When the shared model's adapter flag is set, awake resizes this object's RectTransform to a
 * square whose side is the model's background width; otherwise the rect is left unchanged.
 */
using UnityEngine;
using YoukiaUnity.App;

public class AdapterBGSetter : MonoSwitch
{
    RectTransform mCurRect;
   
    public override void OnAwake()
    {
        base.OnAwake();
        if (CommonModel.Inst.IsNeedAdapter)
        {
            mCurRect = transform.GetComponent<RectTransform>();
            mCurRect.sizeDelta = new Vector2(CommonModel.Inst.BgWidth, CommonModel.Inst.BgWidth);
        }
    }

    protected override void Initialization()
    {
        base.Initialization();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
