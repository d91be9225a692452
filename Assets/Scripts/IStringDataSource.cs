/// <summary>
/// 字符串数据源接口
/// </summary>
public interface IStringDataSource
{
	/// <summary>
	/// 字符串数据
	/// </summary>
	/// <returns>The get.</returns>
	/// <param name="name">Name.</param>
	string Get(string name);

}
