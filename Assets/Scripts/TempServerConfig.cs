/*
 * Server list entry with region, name, open, new, hot and recommended flags, an IP address and a
 * port.
 */
using YoukiaCore;

public class TempServerConfig : Config
{
	public readonly string ServerRegion;
	public readonly string ServerName;
	public readonly bool IsOpen;
    public readonly bool IsNew;
    public readonly bool IsHot;
    public readonly bool IsRecommend;
    public readonly string IP;
    public readonly int Port;
}
