/*
 * Any tile other than a station, including null, hides the panel; a station writes its role name,
 * coloured by GetNameColor, into the optional Name child.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;

/// <summary>
/// 驻扎信息面板：地块是玩家的驻扎点时显示驻扎者的名字（按敌我着色），否则隐藏
/// </summary>
public class RoleStationInfoPanel : MonoSwitch
{
    public void SetPanel(MapTileData _data)
    {
        MapTileStationData station = _data as MapTileStationData;
        gameObject.SetActive(station != null);
        if (station == null)
        {
            return;
        }
        Transform nameNode = transform.Find("Name");
        if (nameNode != null)
        {
            nameNode.GetComponent<Text>().text = ColorTools.HandlerTextAddColor(station.GetNameColor(), station.RoleName);
        }
    }
}
