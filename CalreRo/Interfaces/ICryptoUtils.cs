/*
 * Contract that returns an MD5 checksum string for a given input string.
 */
namespace CalreRo.Interfaces
{
    public interface ICryptoUtils
    {
        string GetMd5Sum(string str);
    }
}
