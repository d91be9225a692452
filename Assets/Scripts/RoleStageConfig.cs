/*
 * Minimal record holding only a name string; it is declared without a Config attribute.
 */
using YoukiaCore;
public class RoleStageConfig : Config
{
  public readonly string name;                        //属性名词
}
