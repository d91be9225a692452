/// <summary>
/// 武将界面的分页（信息、升阶、升星、宝物、缘分、坐骑）：显示、隐藏与退出
/// </summary>
public abstract class HeroChildPanel
{
    public abstract void ShowWgt();

    public abstract void HideWgt();

    /// <summary>
    /// 界面关闭时调用，分页在此移除自己登记的事件
    /// </summary>
    public virtual void OnExit()
    {
    }
}
