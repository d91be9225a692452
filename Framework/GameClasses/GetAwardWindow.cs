using YoukiaUnity.App;

/// <summary>
/// 获得物品的界面（道具、将领、装备、材料、兵）；打开时的参数：奖励列表、按钮文字、按钮回调、是否礼包
/// </summary>
public class GetAwardWindow : MonoSwitch
{
}
