using System.Security.Cryptography;
using System.Text;

using CalreRo.Interfaces;

namespace CalreRo.Shared
{
    public class Md5 : ICryptoUtils
    {
        public Md5()
        {
        }

        public string GetMd5Sum(string str)
        {
            Encoder enc = System.Text.Encoding.Unicode.GetEncoder();

            // UTF-16 uses exactly two bytes per char, so "ab" needs 4 bytes. A null string throws
            // here.
            byte[] unicodeText = new byte[str.Length * 2];
            enc.GetBytes(str.ToCharArray(), 0, str.Length, unicodeText, 0, true);

            // Start a new instance of the MD5CryptoServiceProvider object.
            MD5 md5 = new MD5CryptoServiceProvider();
            
            // Compute the MD5 hash.
            byte[] hash = md5.ComputeHash(unicodeText);

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sb = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < hash.Length; i++)
            {
                // X2 gives two uppercase digits per byte, so the 16-byte hash becomes 32
                // characters.
                sb.Append(hash[i].ToString("X2"));
            }

            return sb.ToString();
        }
    }
}
