/// <summary>
/// Created by UnityAssetExporter,Do not modify it
/// </summary>
using YoukiaCore;

public class InternalAffairsConfig : Config
{
	/// <summary>
	/// These fields are never assigned in code, so renaming one can break how the table fills it.
	/// </summary>
	public readonly string Name;
	public readonly string icon;
	public readonly long attr;
	public readonly int[] IncreaseKeepTime;
}
