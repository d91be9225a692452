/*
 * Holds one local push notification setting: its push type, tip text, time value and enabled flag.
 */
using YoukiaUnity.App;
using YoukiaCore.Core;
using YouKia;


public class LocalPushEntry
{

    public PushType type;

    public string tips;

    public int time;

    public bool isEnable;

    public LocalPushEntry(PushType type, string tips, int time, bool isEnable)
    {
        this.type = type;
        this.tips = tips;
        this.time = time;
        this.isEnable = isEnable;
    }
}
