/*
 * The COM-visible contract for string values under one fixed registry root: reading with a
 * default, writing, deleting subkey trees, opening the root to everyone, and encrypting strings to
 * Base64.
 */
using System;
using System.Runtime.InteropServices;

namespace OculUtilities
{
  [Guid("BA730C16-CBE0-4D89-8CAB-9B1E81765E14")]
  [ComVisible(true)]
  public interface IRegistryUtil
  {

    bool CreateRootWritable();

    String Read(string KeyName, string defaultValue);

    string Read(string path, string KeyName, string defaultValue);

    bool Write(string KeyName, String Value);

    bool Write(string path, string KeyName, String Value);

    void Delete(string keyName);

    void Delete(string path, string keyName);

    String Encrypt(String clearText);

    /// <summary>
    /// Returns null when the text is not valid Base64 or cannot be decrypted.
    /// </summary>
    String Decrypt(String cipherText);

  }
}
