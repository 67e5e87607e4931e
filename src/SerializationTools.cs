using System;
using System.Text;

namespace Misadex.DataConn
{
    public class SerializationTools
    {
        /// <summary>
        /// A default UTF8Encoding swaps invalid bytes for replacement characters; null input
        /// throws.
        /// </summary>
        public static string UTF8ByteArrayToString(byte[] characters)
        {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            return (encoding.GetString(characters));
        }

        public static Byte[] StringToUTF8ByteArray(String pXmlString)
        {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            return (encoding.GetBytes(pXmlString));
        }
    }
}
