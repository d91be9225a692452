/*
 * Writes one ErlKVMessage holding each Erl value type, with nested arrays and lists, through
 * WriteFrame and ReadFrame on a memory stream, then checks that the command, serial and every
 * value read back as written. A second frame written after it shows that reading one frame leaves
 * the stream at the next, and that a read past the last frame gives null.
 */
using System.IO;
using Xunit;
using YoukiaCore;

public class ErlWireTests
{
    [Fact]
    public void EveryErlTypeReadsBackAsWritten()
    {
        ErlKVMessage sent = new ErlKVMessage("/game/create_role");
        sent.Serial = 42;
        sent.addValue("int", new ErlInt(-123456));
        // 200 is above 127, so the "200" check below would fail if the byte were read back as
        // signed.
        sent.addValue("byte", new ErlByte(200));
        sent.addValue("string", new ErlString("曹操 caocao"));
        sent.addValue("atom", new ErlAtom("no_role"));
        sent.addValue("bytes", new ErlByteArray(new ByteBuffer(new byte[] { 0, 1, 255 })));
        // An array holding a list that holds an empty array tests both nesting and zero-length
        // containers.
        sent.addValue("array", new ErlArray(new ErlType[] { new ErlInt(1), new ErlList(new ErlType[] { new ErlString("x"), new ErlArray(new ErlType[0]) }) }));
        sent.addValue("list", new ErlList(new ErlType[] { new ErlAtom("a"), new ErlByte(7) }));

        MemoryStream stream = new MemoryStream();
        ErlKVMessage.WriteFrame(stream, sent);
        ErlKVMessage.WriteFrame(stream, new ErlKVMessage("echo"));
        // Writing leaves the position at the stream's end, so without rewinding the first
        // ReadFrame would find nothing.
        stream.Position = 0;
        ErlKVMessage got = ErlKVMessage.ReadFrame(stream);

        Assert.Equal("/game/create_role", got.Cmd);
        Assert.Equal(42, got.Serial);
        Assert.Equal(-123456, ((ErlInt)got.getValue("int")).Value);
        Assert.IsType<ErlByte>(got.getValue("byte"));
        Assert.Equal("200", got.getValue("byte").getValueString());
        Assert.Equal("曹操 caocao", ((ErlString)got.getValue("string")).Value);
        Assert.IsType<ErlAtom>(got.getValue("atom"));
        Assert.Equal("no_role", got.getValue("atom").getValueString());
        Assert.Equal(new byte[] { 0, 1, 255 }, ((ErlByteArray)got.getValue("bytes")).Value.toArray());
        ErlArray array = Assert.IsType<ErlArray>(got.getValue("array"));
        Assert.Equal("1", array.Value[0].getValueString());
        ErlList inner = Assert.IsType<ErlList>(array.Value[1]);
        Assert.Equal("x", inner.Value[0].getValueString());
        Assert.Empty(Assert.IsType<ErlArray>(inner.Value[1]).Value);
        ErlList list = Assert.IsType<ErlList>(got.getValue("list"));
        Assert.IsType<ErlAtom>(list.Value[0]);
        Assert.IsType<ErlByte>(list.Value[1]);
        // Comparing the log strings covers the whole message, including anything the field checks
        // above miss.
        Assert.Equal(sent.getLogStr(), got.getLogStr());

        Assert.Equal("echo", ErlKVMessage.ReadFrame(stream).Cmd);
        Assert.Null(ErlKVMessage.ReadFrame(stream));
    }
}
