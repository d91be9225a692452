/*
 * Decodes JSON text with System.Text.Json into plain dictionaries, lists and primitives, walking
 * the parsed tree recursively. The result no longer needs the JsonDocument, which is disposed
 * before Decode returns. Malformed text gives null, as do null input and a literal JSON null, so
 * callers cannot tell these apart.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace YoukiaCore.MiniJson
{
    /// <summary>
    /// JSON 文本解码为 Dictionary&lt;string, object&gt;、List&lt;object&gt;、string、long、double、bool 或 null；不是 JSON 时为 null
    /// </summary>
    public static class Json
    {
        public static object Decode(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                // The whole tree is copied out inside the using block because JsonElement values
                // cannot be read after their document is disposed.
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    return Read(document.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Read(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        // When a property name repeats, the last value wins.
                        dic[property.Name] = Read(property.Value);
                    }
                    return dic;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(Read(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long l;
                    // Numbers that TryGetInt64 accepts come back boxed as long, so 42 gives 42L.
                    // Others, such as 1.5, come back as double.
                    return element.TryGetInt64(out l) ? (object)l : element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    // JSON null and any other value kind land here.
                    return null;
            }
        }
    }
}
