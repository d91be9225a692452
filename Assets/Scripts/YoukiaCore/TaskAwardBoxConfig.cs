/*
 * Task award box record holding AllValue, an IntegralArr of ints and AwardBoxArr rows of strings.
 */
using System;
using YoukiaCore;

//配置表格式
//变量名
//类型
//用户保护标记
//注释

namespace YoukiaCore
{

}

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员己")]
public class TaskAwardBoxConfig : Config
{
    public readonly int AllValue;
    public readonly int[] IntegralArr;
    public readonly String[][] AwardBoxArr;
}
