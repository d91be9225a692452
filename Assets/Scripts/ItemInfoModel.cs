/*
 * Lazily created singleton that holds what the item info window should show. OpenPanel stores the
 * object, the count flag and the world position, then opens either the hero info window for role
 * data or ItemInfoWindow. The view controller reads these fields back.
 */
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.App;

public class ItemInfoModel
{
    private static ItemInfoModel instance;

    public static ItemInfoModel Inst
    {
        get
        {
            if (instance == null)
            {
                instance = new ItemInfoModel();
            }
            return instance;
        }
    }

    public object showData;
    public bool showCount;
    public Vector3 itemPos;

    public void OpenPanel(object _showData, Vector3 _itemPos, bool needShowHeroInfo = false, bool showCount = true)
    {
        Debug.Log("1111");
        showData = _showData;
        this.showCount = showCount;
        // When requested, role objects go to the hero info window instead. In that case itemPos
        // keeps its previous value and ItemInfoWindow is not opened.
        if (needShowHeroInfo && (_showData is RoleData || _showData is RoleConfig))
        {
            if (_showData is RoleData)
            {
                var data = _showData as RoleData;
                CommonModel.Inst.OpenHeroInfoWindow(data.baseConfig);
            }
            else
            {
                CommonModel.Inst.OpenHeroInfoWindow(_showData as RoleConfig);
            }
            return;
        }

        itemPos = _itemPos;

        ShowWindowManager.Instance.OpenUI(Def.eWindowType.ItemInfoWindow);
    }
}
