namespace YoukiaUnity.Graphics
{
    /// <summary>
    /// 记下的灯光设置
    /// </summary>
    public class LightInfo
    {
    }
}
