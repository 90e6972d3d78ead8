/*
 * Wraps one shared EncryptionProvider in string-to-string calls: Encrypt returns base64 text, and
 * Decrypt turns that text back into the original string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace SharedLib.Security
{
  public static class SymmetricalEncryption
  {

    private static EncryptionProvider provider = new EncryptionProvider();
    public static string Encrypt(string input)
    {
      var output = Convert.ToBase64String(provider.Encrypt(input));
      return output;
    }

    public static string Decrypt(string input)
    {
      try
      {
        var result = provider.Decrypt(input);
        var output = Encoding.UTF8.GetString(result.Bytes, 0, result.ByteCount);
        return output;
      }
      catch (System.Exception error)
      {
        // Any failure, from bad base64 to a padding error, surfaces as one exception that keeps
        // the cause as InnerException.
        throw new System.Exception("Failed to decrypt data", error);
      }
    }
  }
}
