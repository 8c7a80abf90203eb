using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.IO;
using System.Text;
namespace OculUtilities
{
  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(true)]
  [Guid("178ED0B8-570E-43C0-A05D-DE1E559F24E7")]
  public class RegistryUtil :IRegistryUtil
  {
    private static string ROOT_SYMMETRY_PLUGIN = @"SOFTWARE\ZaldaLia\SymmetryPlugin";

    /// <summary>
    /// Registry key to store the Ocularis address
    /// </summary>
    public static string OCULARIS_ADDRESS_KEY = "Ocularis Address";

    /// <summary>
    /// Registry key to store the Ocularis user
    /// </summary>
    public static string OCULARIS_USER_KEY = "Ocularis User";

    //Encryption related
    private static string encryptPass = "ENCRYPTION_PASSWORD_PLACEHOLDER";
    private static byte[] encryptSalt = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };


    /// <summary>
    /// Registry key to store the Ocularis password
    /// </summary>
    public static string OCULARIS_PASSWORD_KEY = "Ocularis Password";



    private RegistryKey baseRegistryKey = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry32);

    /// <summary>
    /// Creates the root key of the Symmetry plugin and overwrites its security
    /// so everyone can read, write and delete values and subkeys in all subkeys
    /// </summary>
    public bool CreateRootWritable()
    {
      bool succeeded = false;
      try
      {
        SecurityIdentifier allIdentity = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
        NTAccount everyone = allIdentity.Translate(typeof(NTAccount)) as NTAccount;

        using (RegistryKey key = baseRegistryKey.CreateSubKey(ROOT_SYMMETRY_PLUGIN, RegistryKeyPermissionCheck.ReadWriteSubTree))
        {
          RegistrySecurity fileSecurity = key.GetAccessControl();
          RegistryAccessRule rule = new RegistryAccessRule(everyone.ToString(),
                                                                        RegistryRights.ReadKey | RegistryRights.WriteKey | RegistryRights.Delete,
                                                                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                                                        PropagationFlags.None,
                                                                        AccessControlType.Allow);
          fileSecurity.AddAccessRule(rule);
          key.SetAccessControl(fileSecurity);

        }
        succeeded = true;
      }
      catch (Exception e)
      {
        Trace.WriteLine("CreateRootWritable Exception: " + e.Message);
      }
      return succeeded;
    }



    public string Read(string KeyName, string defaultValue)
    {
      return Read("", KeyName, defaultValue);
    }

    public string Read(string path, string KeyName, string defaultValue)
    {
      RegistryKey rk = baseRegistryKey;
      string fullPath = (ROOT_SYMMETRY_PLUGIN + "\\" + path);
      RegistryKey sk1 = rk.OpenSubKey(fullPath);
      String retval = null;
      if (sk1 != null)
      {
        try
        {
          retval = (string)sk1.GetValue(KeyName);
        }
        catch (Exception)
        {
          return defaultValue;
        }
      }
      if (retval == null)
        return defaultValue;
      else
        return retval;
    }

    public bool Write(string KeyName, string Value)
    {
      return Write("", KeyName, Value);
    }
    /// <summary>
    /// Writes a KeyName/value to the base Symmetry plugin registry path or relative path if specified.
    /// </summary>
    /// <param name="path">Path for the registry relative to the Symmetry plugin root path.  Use empty string if you wish to use the root</param>
    /// <param name="KeyName">Name of the key</param>
    /// <param name="Value">Value of the key</param>
    public bool Write(string path, string KeyName, string Value)
    {
      try
      {
        RegistryKey rk = baseRegistryKey;
        string pathlog = "SubKey = " + (ROOT_SYMMETRY_PLUGIN + "\\" + path);
        Trace.WriteLine(pathlog);
        RegistryKey sk1 = rk.CreateSubKey(ROOT_SYMMETRY_PLUGIN + "\\" + path);
        Trace.WriteLine("Write Value...");
        sk1.SetValue(KeyName, Value);
        return true;
      }
      catch (Exception e)
      {
        Trace.WriteLine("Exception: " +e.Message);
        return false;
      }
    }
    /// <summary>
    /// Delete subkey tree below the Symmetry plugin root path
    /// </summary>
    /// <param name="keyName"></param>
    public void Delete(string keyName)
    {
     Delete("", keyName);
    }

    /// <summary>
    /// Delete subkey tree below the Symmetry plugin registry path relative to the root path
    /// </summary>
    /// <param name="path"></param>
    /// <param name="keyName"></param>
    public void Delete(string path, string keyName)
    {
      RegistryKey parentKey = baseRegistryKey;

      RegistryKey childKey = parentKey.OpenSubKey(ROOT_SYMMETRY_PLUGIN + "\\" + path, true);
      if (childKey == null)
        return;
      childKey.DeleteSubKeyTree(keyName, false);
      childKey.Close();
    }

    public string Encrypt(string clearText)
    {
      string result = null;
      try
      {

        byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);
        using (Aes encryptor = Aes.Create())
        {
          Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(encryptPass, encryptSalt);
          encryptor.Key = pdb.GetBytes(32);
          encryptor.IV = pdb.GetBytes(16);
          using (MemoryStream ms = new MemoryStream())
          {
            using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateEncryptor(), CryptoStreamMode.Write))
            {
              cs.Write(clearBytes, 0, clearBytes.Length);
              cs.Close();
            }
            result = Convert.ToBase64String(ms.ToArray());
          }
        }
      }
      catch (Exception)
      {
        return null;
      }
      return result;
    }

    public string Decrypt(string cipherText)
    {
      string result = null;
      try
      {
        byte[] cipherBytes = Convert.FromBase64String(cipherText);
        using (Aes encryptor = Aes.Create())
        {
          Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(encryptPass, encryptSalt);
          encryptor.Key = pdb.GetBytes(32);
          encryptor.IV = pdb.GetBytes(16);
          using (MemoryStream ms = new MemoryStream())
          {
            using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
            {
              cs.Write(cipherBytes, 0, cipherBytes.Length);
              cs.Close();
            }
            result = Encoding.Unicode.GetString(ms.ToArray());
          }
        }
      }
      catch (Exception)
      {
        return null;
      }
      return result;
    }


  }
}
