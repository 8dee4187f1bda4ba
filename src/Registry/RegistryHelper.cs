using System;
using Microsoft.Win32;

namespace Quest.Shared.Registry
{
    /// <summary>
    /// Usefull class for work with Registry API
    /// </summary>
    public class RegistryHelper
    {
        /// <summary>
        /// Create nested registry keys
        /// </summary>
        /// <param name="parent">Root key</param>
        /// <param name="path">Nested keys path. For example: 'Software\\Vendor\\Product'</param> 
        /// <returns>Last nested registry subkey open for readwrite access. Check for error condition when null is not equal parent.</returns>
        public static RegistryKey CreateSubKey(RegistryKey parent, string path)
        {
            // Each segment's key is closed once the next one is open, but the caller's parent key
            // is never closed here.
            RegistryKey current = parent;
            // An empty path or a doubled backslash gives an empty segment, and CreateSubKey with
            // an empty name returns the current key again.
            var names = path.Split(new[] { '\\' });
            foreach (var name in names)
            {
                var prev = current;
                current = current.CreateSubKey(name);
                if (prev != parent)
                {
                    prev.Close();
                }
            }
            // The caller owns the returned key and must close it. It is only the parent itself
            // when the path has no segments, which Split never returns.
            return current;
        }

        /// <summary>
        /// Open nested registry keys
        /// </summary>
        /// <param name="parent">Root key</param>
        /// <param name="path">Nested keys path. For example: 'Software\\Vendor\\Product'</param> 
        /// <param name="writable">Indicates that last nested registry subkey should be open in readwrite mode.</param> 
        /// <returns>Last nested registry subkey open. Check for error condition when null is not equal parent.</returns>
        public static RegistryKey OpenSubKey(RegistryKey parent, string path, bool writable)
        {
            RegistryKey current = parent;
            string[] names = path.Split(new[] { '\\' });
            // The loop stops at the first missing segment, so a null result means some key on the
            // path does not exist.
            for (int i = 0; current != null && i < names.Length; i++)
            {
                RegistryKey prev = current;
                // Only the last key is opened writable; the keys in between are opened read-only.
                current = current.OpenSubKey(names[i], i == names.Length - 1 && writable);
                if (prev != parent)
                {
                    prev.Close();
                }
            }
            return current;
        }

        /// <summary>
        /// Returns the value assigned to the given registry field.
        /// </summary>
        public static object GetValue(string key, string valueName)
        {
            // A key string with no backslash makes IndexOf return -1, and Substring then throws
            // ArgumentOutOfRangeException.
            var openRegKey = ConvertStringToRegistryKey(baseKey(key)).OpenSubKey(subKey(key));

            if (openRegKey == null)
            {
                throw new ApplicationException("Wrong registry key '" + key + "'");
            }
            else
            {
                // A key that holds no values at all is reported as a bad value name. A missing
                // name in a non-empty key returns null instead of throwing.
                if (openRegKey.ValueCount == 0)
                {
                    openRegKey.Close();
                    throw new ApplicationException("Wrong value name '" + valueName + "'");
                }
                else
                {
                    object result = openRegKey.GetValue(valueName);
                    openRegKey.Close();
                    return result;
                }

            }
        }

        /// <summary>
        /// Writes the given value as the value of the given registry field. 
        /// The 'Key' parameter should be in the form: [ROOT]\[KEY-PATH], where '[ROOT]' is one of the following: 
        /// 'HKEY_CLASSES_ROOT', 'HKEY_CURRENT_CONFIG', 'HKEY_CURRENT_USER', 'HKEY_LOCAL_MACHINE', 'HKEY_USERS'.
        /// For example: 'HKEY_LOCAL_MACHINE\Software\MyKey'
        /// </summary>
        public static void SetValue(string key, string valueName, object value, bool createKey)
        {
            // The hive is resolved twice: once to create the key, and again to reopen it writable
            // after the create.
            RegistryKey keyHive = ConvertStringToRegistryKey(baseKey(key));

            RegistryKey openKey = ConvertStringToRegistryKey(baseKey(key)).OpenSubKey(subKey(key), true);

            //Create SubKey if a key doesn't already exist.
            if (openKey == null && createKey) {
                // The key returned by CreateSubKey is closed, and the path is reopened below.
                keyHive.CreateSubKey(subKey(key)).Close();
                keyHive.Close();
                openKey = ConvertStringToRegistryKey(baseKey(key)).OpenSubKey(subKey(key), true);
            }
                

            // A key that is missing, with createKey false, is reported as a wrong key.
            if (openKey == null)
            {
                throw new ApplicationException("Wrong registry key '" + key + "'");
            }
            openKey.SetValue(valueName, value);
            openKey.Close();
        }

        /// <summary>
        /// Writes the given value as the value of the given registry field. 
        /// The 'Key' parameter should be in the form: [ROOT]\[KEY-PATH], where '[ROOT]' is one of the following: 
        /// 'HKEY_CLASSES_ROOT', 'HKEY_CURRENT_CONFIG', 'HKEY_CURRENT_USER', 'HKEY_LOCAL_MACHINE', 'HKEY_USERS'.
        /// For example: 'HKEY_LOCAL_MACHINE\Software\MyKey'
        /// </summary>
        public static void SetValue(string Key, string ValueName, object Value)
        {
            SetValue(Key, ValueName, Value, false);
        }

        /// <summary>
        /// Creates a new registry subkey. 
        /// The 'Key' parameter should be in the form: [ROOT]\[KEY-PATH], where '[ROOT]' is one of the following: 
        /// 'HKEY_CLASSES_ROOT', 'HKEY_CURRENT_CONFIG', 'HKEY_CURRENT_USER', 'HKEY_LOCAL_MACHINE', 'HKEY_USERS'.
        /// For example: 'HKEY_LOCAL_MACHINE\Software\MyKey' 
        /// </summary>
        public static void CreateKey(string key)
        {
            RegistryKey keyHive = ConvertStringToRegistryKey(baseKey(key));
            // The key returned by CreateSubKey is closed, and creating a key that already exists
            // does not throw.
            keyHive.CreateSubKey(subKey(key)).Close();
        }

        /// <summary>
        /// Deletes registry subkey. 
        /// The 'Key' parameter should be in the form: [ROOT]\[KEY-PATH], where '[ROOT]' is one of the following: 
        /// 'HKEY_CLASSES_ROOT', 'HKEY_CURRENT_CONFIG', 'HKEY_CURRENT_USER', 'HKEY_LOCAL_MACHINE', 'HKEY_USERS'.
        /// For example: 'HKEY_LOCAL_MACHINE\Software\MyKey'
        /// </summary>
        public static void DeleteKey(string key, bool isDeleteSubTree)
        {
            RegistryKey keyHive = ConvertStringToRegistryKey(baseKey(key));
            // DeleteSubKey without the subtree flag throws InvalidOperationException when the key
            // still has children.
            if (isDeleteSubTree)
                keyHive.DeleteSubKeyTree(subKey(key));
            else
                keyHive.DeleteSubKey(subKey(key));
            keyHive.Close();
        }

        /// <summary>
        /// Determines whether a key exists or not. 
        /// The 'Key' parameter should be in the form: [ROOT]\[KEY-PATH], where '[ROOT]' is one of the following: 
        /// 'HKEY_CLASSES_ROOT', 'HKEY_CURRENT_CONFIG', 'HKEY_CURRENT_USER', 'HKEY_LOCAL_MACHINE', 'HKEY_USERS'.
        /// For example: 'HKEY_LOCAL_MACHINE\Software\MyKey'
        /// </summary>
        public static bool KeyExists( string key )
        {
            // A key that cannot be opened, whether missing or not readable, reports false here.
            RegistryKey rkey = ConvertStringToRegistryKey( baseKey( key ) ).OpenSubKey( subKey( key ), false );

            if ( rkey != null ) 
            {
                rkey.Close();
                return true;
            }
            else return false;
        }
        
        /// <summary>
        /// Deletes registry value. 
        /// The 'Key' parameter should be in the form: [ROOT]\[KEY-PATH], where '[ROOT]' is one of the following: 
        /// 'HKEY_CLASSES_ROOT', 'HKEY_CURRENT_CONFIG', 'HKEY_CURRENT_USER', 'HKEY_LOCAL_MACHINE', 'HKEY_USERS'.
        /// For example: 'HKEY_LOCAL_MACHINE\Software\MyKey' 
        /// </summary>
        public static void DeleteValue(string key, string valueName)
        {
            RegistryKey openRegKey = ConvertStringToRegistryKey(baseKey(key)).OpenSubKey(subKey(key), true);
            openRegKey.DeleteValue(valueName);
            openRegKey.Close();
        }  

        /// <summary>
        /// Delete all SubKeys and Values in a given Key
        /// </summary>
        public static void ClearKey(string Key)
        {
            // Delete all child sub keys
            string[] SubKeys = GetSubKeyNames(Key);

            // Subkeys are removed first, and then the values of the key itself; the key itself is
            // kept.
            foreach (string SubKey in SubKeys)
            {
                // Recursively delete
                DeleteKey(Key + @"\" + SubKey, true);
            }

            string[] ValueNames = GetValueNames(Key);

            foreach (string ValueName in ValueNames)
            {
                // Each value is deleted by reopening the key, so a key with N values is opened N
                // times.
                DeleteValue(Key, ValueName);
            }
        }

        public static string[] GetSubKeyNames(string Key)
        {
            // A missing key leaves RegKey null, and the next line throws NullReferenceException.
            RegistryKey RegKey = ConvertStringToRegistryKey(baseKey(Key)).OpenSubKey(subKey(Key), false);
            string[] Names = RegKey.GetSubKeyNames();
            RegKey.Close();

            return Names;
        }

        public static string[] GetValueNames(string Key)
        {
            RegistryKey RegKey = ConvertStringToRegistryKey(baseKey(Key)).OpenSubKey(subKey(Key), false);
            string[] Names = RegKey.GetValueNames();
            RegKey.Close();

            return Names;
        }
        private static string baseKey(string key)
        {
            // IndexOf and Substring both run on the trimmed key, so leading spaces are allowed.
            return key.Trim().Substring(0, key.Trim().IndexOf("\\", StringComparison.Ordinal));
        }

        private static string subKey( string key )
        {
            // For "HKEY_CURRENT_USER\Software\A" the base is "HKEY_CURRENT_USER" and the subkey is
            // "Software\A".
            string bKey = baseKey(key);
            return key.Trim().Substring(bKey.Length + 1);
        }

        /// <summary>
        /// Convert string to RegistryKey
        /// </summary>
        private static RegistryKey ConvertStringToRegistryKey(string baseKey)
        {
            // The root name is compared without regard to case.
            switch (baseKey.ToUpperInvariant())
            {
                case "HKEY_CLASSES_ROOT":
                    {
                        return Microsoft.Win32.Registry.ClassesRoot;
                    }
                case "HKEY_CURRENT_CONFIG":
                    {
                        return Microsoft.Win32.Registry.CurrentConfig;
                    }
                case "HKEY_CURRENT_USER":
                    {
                        return Microsoft.Win32.Registry.CurrentUser;
                    }
                case "HKEY_DYN_DATA":
                    {
                        // Registry.DynData is marked obsolete, and the DYN_DATA hive exists only
                        // on Windows 9x.
                        return Microsoft.Win32.Registry.DynData;
                    }
                case "HKEY_LOCAL_MACHINE":
                    {
                        return Microsoft.Win32.Registry.LocalMachine;
                    }
                case "HKEY_PERFORMANCE_DATA":
                    {
                        return Microsoft.Win32.Registry.PerformanceData;
                    }
                case "HKEY_USERS":
                    {
                        return Microsoft.Win32.Registry.Users;
                    }
                default:
                    {
                        throw new ApplicationException("Wrong base registry key.");
                    }
            } 
        }
    }
}
