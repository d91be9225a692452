/// <summary>
/// Contract with a single parameterless method whose bool result says whether the red point shows.
/// </summary>
public interface IShowRedPoint
{
		bool OnShowRedPoint ();
}
