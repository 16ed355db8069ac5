/*
 * Reads and writes a text file whose contents are the Base64 of the text's UTF-8 bytes, so
 * ReadAllText undoes WriteAllText. A file that is not valid Base64 makes Convert throw a
 * FormatException.
 */
using System;
using System.IO;
using System.Text;

namespace VelriNex
{
    // セーブファイルの中身をBase64で読み書きする
    public static class Base64
    {
        public static string ReadAllText(string path)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(File.ReadAllText(path)));
        }
        public static void WriteAllText(string path, string text)
        {
            File.WriteAllText(path, Convert.ToBase64String(Encoding.UTF8.GetBytes(text)));
        }
    }
}
