/*
 * Writes exchange files, each followed by an empty ok file. The ok file is written second, so its
 * presence signals that the content file is complete.
 */
using System.IO;
using System.Text;

namespace Common
{
    /// <summary>
    /// 写中间件交换文件
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// 先写order文件，再写ok标志文件
        /// </summary>
        public static void WriteOrderFile(string file, string content, string okFile)
        {
            File.WriteAllText(file, content);
            File.WriteAllText(okFile, "");
        }

        /// <summary>
        /// 按行(CRLF)写结果文件，再写ok标志文件
        /// </summary>
        public static void WriteResultLinesFile(string file, string[] lines, string okFile)
        {
            // Lines are joined with CRLF, and no line break is added after the last one.
            WriteOrderFile(file, string.Join("\r\n", lines), okFile);
        }

        public static void WriteTextFile(string path, string text, Encoding encoding)
        {
            File.WriteAllText(path, text, encoding);
        }
    }
}
