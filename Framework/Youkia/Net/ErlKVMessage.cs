/*
 * Holds one request, reply or push as a command with ordered key/value pairs, and converts it to
 * and from bytes. Encode and Decode handle the message body, and ErlType writes or reads each
 * value. WriteFrame and ReadFrame wrap a body in a little-endian 4-byte length on a stream. The
 * receive thread relies on ReadFrame returning null when the stream ends.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using YoukiaCore;

/// <summary>
/// 网络消息：命令、键值对与序号（回复带回请求的序号，推送的序号为 0）。
/// 回复的命令为 "ok" 或 "error"（"msg" 为错误码）。
/// 线上格式：4 字节序号、命令、4 字节键值对个数、各键（4 字节长度加 UTF-8）与值（ErlType.Write）。
/// </summary>
public class ErlKVMessage
{
    public const string REPLY_OK = "ok";
    public const string REPLY_ERROR = "error";

    public string Cmd;
    public int Serial;
    /// <summary>
    /// 请求失败时是否把错误码交给网络提示显示；回调里可改
    /// </summary>
    public bool IsErrorTips = true;

    /// <summary>
    /// keys and values are parallel lists: a value sits at the same index as its key.
    /// </summary>
    readonly List<string> keys = new List<string>();
    readonly List<ErlType> values = new List<ErlType>();

    public ErlKVMessage(string cmd)
    {
        Cmd = cmd;
    }

    /// <summary>
    /// 依次为键、值、键、值……
    /// </summary>
    public object Value
    {
        get
        {
            List<object> list = new List<object>();
            for (int i = 0; i < keys.Count; i++)
            {
                list.Add(keys[i]);
                list.Add(values[i]);
            }
            return list;
        }
    }

    public void addValue(string key, ErlType value)
    {
        // Setting a key that already exists replaces its value but keeps its original position. If
        // Decode meets a repeated key, the last value ends up at the first position.
        int i = keys.IndexOf(key);
        if (i >= 0)
        {
            values[i] = value;
            return;
        }
        keys.Add(key);
        values.Add(value);
    }

    public ErlType getValue(string key)
    {
        int i = keys.IndexOf(key);
        return i >= 0 ? values[i] : null;
    }

    public string getLogStr()
    {
        StringBuilder sb = new StringBuilder(Cmd);
        for (int i = 0; i < keys.Count; i++)
        {
            // A null value prints as "null", so logging does not throw on it.
            sb.Append(' ').Append(keys[i]).Append('=').Append(values[i] == null ? "null" : values[i].getValueString());
        }
        return sb.ToString();
    }

    public void PrintCmdInfo(string cmdName = "")
    {
        Log.Info(cmdName + " " + getLogStr());
    }

    public byte[] Encode()
    {
        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        // BinaryWriter writes little-endian, so the serial and every length here are
        // little-endian.
        w.Write(Serial);
        ErlType.WriteBytes(w, Encoding.UTF8.GetBytes(Cmd));
        w.Write(keys.Count);
        for (int i = 0; i < keys.Count; i++)
        {
            ErlType.WriteBytes(w, Encoding.UTF8.GetBytes(keys[i]));
            ErlType.Write(w, values[i]);
        }
        return ms.ToArray();
    }

    public static ErlKVMessage Decode(byte[] data)
    {
        BinaryReader r = new BinaryReader(new MemoryStream(data));
        int serial = r.ReadInt32();
        ErlKVMessage msg = new ErlKVMessage(Encoding.UTF8.GetString(ErlType.ReadBytes(r)));
        msg.Serial = serial;
        int count = r.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            string key = Encoding.UTF8.GetString(ErlType.ReadBytes(r));
            // ErlType.Read reads one whole value, recursing into arrays and lists.
            msg.addValue(key, ErlType.Read(r));
        }
        return msg;
    }

    /// <summary>
    /// 在流上写一帧：4 字节长度加消息
    /// </summary>
    public static void WriteFrame(Stream s, ErlKVMessage msg)
    {
        byte[] body = msg.Encode();
        BinaryWriter w = new BinaryWriter(s);
        // The length prefix counts the body only. For example, a 12-byte body goes out as 16
        // bytes, starting 0C 00 00 00, which ReadFrame reads back with ReadInt32LittleEndian.
        w.Write(body.Length);
        w.Write(body);
        w.Flush();
    }

    /// <summary>
    /// 从流上读一帧；流结束时返回 null
    /// </summary>
    public static ErlKVMessage ReadFrame(Stream s)
    {
        // Null is returned both when the stream ends before a length and, just below, when it ends
        // partway through a body.
        byte[] len = ReadFull(s, 4);
        if (len == null)
        {
            return null;
        }
        byte[] body = ReadFull(s, System.Buffers.Binary.BinaryPrimitives.ReadInt32LittleEndian(len));
        return body == null ? null : Decode(body);
    }

    static byte[] ReadFull(Stream s, int n)
    {
        byte[] buf = new byte[n];
        int got = 0;
        while (got < n)
        {
            // Stream.Read may return fewer bytes than requested, so the loop continues until n
            // bytes are in. A return of 0 means the stream has ended. If n is 0, an empty array is
            // returned without reading.
            int k = s.Read(buf, got, n - got);
            if (k <= 0)
            {
                return null;
            }
            got += k;
        }
        return buf;
    }
}
