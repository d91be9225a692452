/*
 * Defines the value tree used in network messages and its binary format. Write picks a tag from
 * the value's runtime type and writes its content, recursing into arrays and lists. Read
 * dispatches on the tag and builds the matching subclass. WriteBytes and ReadBytes handle the
 * length-prefixed byte runs that strings, atoms, byte arrays and ErlKVMessage also use. Each
 * subclass shows its value as text through getValueString.
 */
using System.IO;
using System.Text;
using YoukiaCore;

/// <summary>
/// 网络数据项的基类。线上格式（客户端与服务端共用，唯一的一处）：
/// 一字节类型标记，后接内容；整数为 4 字节，字符串与字节数组为 4 字节长度加 UTF-8/原始字节，数组与列表为 4 字节个数加各项。
/// </summary>
public abstract class ErlType
{
    /// <summary>
    /// These tag values are what the other side reads, so changing one breaks decoding of existing
    /// data.
    /// </summary>
    const byte TagInt = 1, TagByte = 2, TagString = 3, TagAtom = 4, TagByteArray = 5, TagArray = 6, TagList = 7;

    public abstract string getValueString();

    public override string ToString()
    {
        return getValueString();
    }

    public static void Write(BinaryWriter w, ErlType v)
    {
        // ErlByte is checked before ErlInt because an ErlByte is also an ErlInt. Swapping the
        // checks would send bytes as 4-byte ints.
        if (v is ErlByte)
        {
            w.Write(TagByte);
            // Only the low 8 bits are written; for example, a Value of 300 is read back as 44.
            w.Write((byte)((ErlByte)v).Value);
        }
        else if (v is ErlInt)
        {
            w.Write(TagInt);
            w.Write(((ErlInt)v).Value);
        }
        else if (v is ErlString)
        {
            w.Write(TagString);
            // A null string is written as empty, so it reads back as "" and not null.
            WriteBytes(w, Encoding.UTF8.GetBytes(((ErlString)v).Value ?? ""));
        }
        else if (v is ErlAtom)
        {
            w.Write(TagAtom);
            WriteBytes(w, Encoding.UTF8.GetBytes(((ErlAtom)v).Value ?? ""));
        }
        else if (v is ErlByteArray)
        {
            w.Write(TagByteArray);
            // Only the bytes written to the ByteBuffer so far are sent.
            WriteBytes(w, ((ErlByteArray)v).Value.toArray());
        }
        else
        {
            // Any other value is treated as a list or tuple. ErlList is checked, and everything
            // else is cast to ErlArray.
            w.Write(v is ErlList ? TagList : TagArray);
            ErlType[] items = v is ErlList ? ((ErlList)v).Value : ((ErlArray)v).Value;
            w.Write(items.Length);
            foreach (ErlType item in items)
            {
                Write(w, item);
            }
        }
    }

    public static ErlType Read(BinaryReader r)
    {
        byte tag = r.ReadByte();
        switch (tag)
        {
            case TagInt:
                return new ErlInt(r.ReadInt32());
            case TagByte:
                return new ErlByte(r.ReadByte());
            case TagString:
                return new ErlString(Encoding.UTF8.GetString(ReadBytes(r)));
            case TagAtom:
                return new ErlAtom(Encoding.UTF8.GetString(ReadBytes(r)));
            case TagByteArray:
                return new ErlByteArray(new ByteBuffer(ReadBytes(r)));
            case TagArray:
            case TagList:
                ErlType[] items = new ErlType[r.ReadInt32()];
                for (int i = 0; i < items.Length; i++)
                {
                    items[i] = Read(r);
                }
                return tag == TagList ? new ErlList(items) : (ErlType)new ErlArray(items);
        }
        // An unknown tag throws InvalidDataException. In the receive loop, that exception ends the
        // connection.
        throw new InvalidDataException("unknown erl type tag " + tag);
    }

    public static void WriteBytes(BinaryWriter w, byte[] bytes)
    {
        w.Write(bytes.Length);
        w.Write(bytes);
    }

    public static byte[] ReadBytes(BinaryReader r)
    {
        return r.ReadBytes(r.ReadInt32());
    }
}

public class ErlInt : ErlType
{
    public int Value;

    public ErlInt(int value)
    {
        Value = value;
    }

    public override string getValueString()
    {
        return Value.ToString();
    }
}

/// <summary>
/// 一个字节的整数
/// </summary>
public class ErlByte : ErlInt
{
    /// <summary>
    /// The value is kept as an int; it becomes one byte only when written.
    /// </summary>
    public ErlByte(int value) : base(value)
    {
    }
}

public class ErlString : ErlType
{
    public string Value;

    public ErlString(string value)
    {
        Value = value;
    }

    public override string getValueString()
    {
        return Value;
    }
}

public class ErlAtom : ErlType
{
    public string Value;

    public ErlAtom(string value)
    {
        Value = value;
    }

    public override string getValueString()
    {
        return Value;
    }
}

public class ErlByteArray : ErlType
{
    public ByteBuffer Value;

    public ErlByteArray(ByteBuffer value)
    {
        Value = value;
    }

    public override string getValueString()
    {
        // Shown as Base64, so binary content logs as text.
        return System.Convert.ToBase64String(Value.toArray());
    }
}

/// <summary>
/// 元组
/// </summary>
public class ErlArray : ErlType
{
    public ErlType[] Value;

    public ErlArray(ErlType[] value)
    {
        Value = value;
    }

    public override string getValueString()
    {
        // string.Join calls ToString, which is getValueString, on each item, so nested values
        // print nested, for example "[1,[a,b]]".
        return "[" + string.Join(",", (object[])Value) + "]";
    }
}

/// <summary>
/// 列表
/// </summary>
public class ErlList : ErlType
{
    public ErlType[] Value;

    public ErlList(ErlType[] value)
    {
        Value = value;
    }

    public override string getValueString()
    {
        return "[" + string.Join(",", (object[])Value) + "]";
    }
}
