/*
 * Encrypts and decrypts text with AES, using a key that PasswordDeriveBytes derives from a fixed
 * password and salt, and a fixed IV. Encrypt returns raw bytes that the caller base64-encodes.
 * Decrypt expects base64 text and returns the UTF-8 bytes of the recovered string.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SharedLib.Security
{
  public class EncryptionProvider
  {
    private static readonly byte[] mPassword = Encoding.UTF8.GetBytes("<password>");

    private static readonly byte[] mSalt = Encoding.UTF8.GetBytes("<salt>");

    private static readonly byte[] mInitVector = Convert.FromBase64String("AAAAAAAAAAAAAAAAAAAAAA==");

    /// Length of the derived key in bytes
    private static int mKeySize = 32;

    public byte[] Encrypt(string plainText)
    {
      using var aes = Aes.Create();
      // A new PasswordDeriveBytes is made on each call, so GetBytes returns the same first 32
      // bytes every time and both methods get the same key.
      var rfc = new PasswordDeriveBytes(mPassword, mSalt);
      aes.IV = mInitVector;
      aes.Key = rfc.GetBytes(mKeySize);
      var encryptor = aes.CreateEncryptor();
      var encrypted = new byte[0];
      using (var ms = new MemoryStream())
      {
        using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
        {
          // Disposing the writer flushes it and closes the CryptoStream, which writes the final
          // padded block. ms is read only after that, so the last block is in the output, and
          // MemoryStream.ToArray still works on a closed stream.
          using (var sw = new StreamWriter(cs))
          {
            sw.Write(plainText);
          }
          encrypted = ms.ToArray();
        }
      }
      return encrypted;
    }

    public DecryptionResult Decrypt(string cipherText)
    {
      using var aes = Aes.Create();
      var rfc = new PasswordDeriveBytes(mPassword, mSalt);

      aes.IV = mInitVector;
      aes.Key = rfc.GetBytes(mKeySize);
      var decryptor = aes.CreateDecryptor();
      // Invalid base64 throws FormatException here, while a wrong key or damaged data throws
      // during ReadToEnd.
      using var ms = new MemoryStream(Convert.FromBase64String(cipherText));
      using var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
      using var sr = new StreamReader(cs);
      var output = sr.ReadToEnd();
      var bytes = Encoding.UTF8.GetBytes(output);
      return new DecryptionResult(bytes, bytes.Length);
    }
  }

  public class DecryptionResult
  {
    public DecryptionResult(byte[] bytes, int byteCount)
    {
      Bytes = bytes;
      ByteCount = byteCount;
    }
    public byte[] Bytes { get; private set; }
    public int ByteCount { get; private set; }
  }
}
