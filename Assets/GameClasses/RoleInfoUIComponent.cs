/*
 * Holds the battle role and writes its config name into the first child Text found; without a Text
 * it only keeps the reference.
 */
using UnityEngine;
using UnityEngine.UI;
using Demo;

/// <summary>
/// 战斗界面底部的武将信息框（TSUprefabs/subs/RoleInfoBox 的子节点）：显示所对应武将的名字
/// </summary>
public class RoleInfoUIComponent : MonoBehaviour
{
    public RoleView Role;

    public void SetRoleView(RoleView role)
    {
        Role = role;
        Text name = GetComponentInChildren<Text>();
        if (name != null)
        {
            name.text = role.Config.name;
        }
    }
}
