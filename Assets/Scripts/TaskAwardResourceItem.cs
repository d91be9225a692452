/*
 * Displays one reward resource as an icon and a text line.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity;
using YoukiaUnity.App;

public class TaskAwardResourceItem : MonoSwitch
{
    private AorRawImage mIcon;
    private Text mNum;

    public override void OnAwake()
    {
        base.OnAwake();

        mIcon = transform.Find("Icon").GetComponent<AorRawImage>();
        mNum = transform.Find("Writing").GetComponent<Text>();
    }

    #region 数据和显示刷新

    public void InitData(ItemData _ItemData)
    {
        mIcon.LoadImage(_ItemData.baseData.icon);
        // Name and count are joined with no separator, e.g. name "Gold" and count 50 give
        // "Gold50".
        mNum.text = _ItemData.name + _ItemData.count;
    }

    #endregion

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
