using System.IO;

namespace YoukiaUnity.GUI.AorUI.Core
{
    /// <summary>Reads files of the tools' data; a missing file reads as null.</summary>
    public static class AorIO
    {
        public static string ReadStringFormFile(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        public static byte[] ReadBytesFormFile(string path)
        {
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }
    }
}
