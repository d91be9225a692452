/// <summary>
/// Base for models; Dispose is empty, so overrides need not call base.
/// </summary>
public class ModelBase
{
    /// <summary>
    /// 销毁逻辑
    /// </summary>
    public virtual void Dispose()
    {

    }
}
