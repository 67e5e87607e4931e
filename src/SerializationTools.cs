/*
 * Converts between strings and their UTF-8 bytes with a new UTF8Encoding per call; invalid byte
 * sequences decode to U+FFFD instead of throwing.
 */
using System;
using System.Text;

namespace Misadex.DataConn
{
    public class SerializationTools
    {
        public static string UTF8ByteArrayToString(byte[] characters)
        {
            return new UTF8Encoding().GetString(characters);
        }

        public static Byte[] StringToUTF8ByteArray(String pXmlString)
        {
            return new UTF8Encoding().GetBytes(pXmlString);
        }
    }
}
