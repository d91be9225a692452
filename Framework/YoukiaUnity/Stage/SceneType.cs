/*
 * Numbered scene kinds for stages, where None is 0 and so the value of an unset field.
 */
namespace YoukiaUnity.Stage
{
    /// <summary>
    /// 舞台的场景类型（StageConfig.SceneType）
    /// </summary>
    public enum SceneType
    {
        None = 0,
        MainGame = 1,
        MapView = 2,
        Battle = 3,
    }
}
