using YoukiaCore;

//配置表格式
//变量名
//类型
//用户保护标记
//注释

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员己", false)]
public class SociatySystemIconButtomConfig : Config
{
   
}
