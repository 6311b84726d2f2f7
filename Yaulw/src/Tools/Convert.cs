/*
 * Encodes strings into byte arrays as UTF-8 or ASCII. Both methods return null, not an empty
 * array, for null or empty input.
 */
using System;
using System.Text;
using System.Data;

namespace Yaulw.Tools
{
    /// <summary>
    /// 转换类
    /// </summary>
    public static class Convert
    {
        /// <summary>
        /// 将字符串(中文)转换(编码)为字节数组(UTF8格式)
        /// </summary>
        /// <param name="str"></param>
        /// <returns>Byte[]</returns>
        public static byte[] StrToByteArrayUTF(string str)
        { 
            if (!String.IsNullOrEmpty(str))
            {
                UTF8Encoding utf8 = new UTF8Encoding();
                // Characters outside ASCII take several bytes each; "中" becomes three bytes.
                byte[] db = utf8.GetBytes(str);

                return db;
            }
            else
            { return null; }
        }

        /// <summary>
        /// 将字符串(全不带有中文)转换(编码)为字节数组(ASCII格式)
        /// </summary>
        /// <param name="str"></param>
        /// <returns>Byte[]</returns>
        public static byte[] StrToByteArrayAscii(string str)
        {
            if (!String.IsNullOrEmpty(str))
            {
                //把字符串编码为字节
                ASCIIEncoding asciiEncoding = new ASCIIEncoding();
                // ASCIIEncoding replaces each character outside ASCII with '?' (63), so "a中"
                // becomes {97, 63} and the original text is lost.
                byte[] db = asciiEncoding.GetBytes(str);

                return db;
            }
            else
            { return null; }
        }
    }
}
