/*
 * Locates and accesses single registry values. RegistryInfo bundles a root, a subkey and a value
 * name. RegistryAccessor<T> opens that root in the matching view, then reads or writes one value
 * typed as T. Every error is caught and logged: reads answer with the caller's default and writes
 * with false, so no exception reaches the caller.
 */
using System;
using Microsoft.Win32;

namespace Minoza.SOLLATRA.PatchInstaller.Utility
{
    /// <summary>
    /// レジストリ値の場所(ルートキー、サブキー、値の名前)
    /// </summary>
    class RegistryInfo
    {
        /// <summary>
        /// The fields are set only in the constructor and are exposed read-only.
        /// </summary>
        private RegType _key;
        private string _subKey;
        private string _valueName;

        internal RegistryInfo(RegType key, string subKey, string valueName)
        {
            _key = key;
            _subKey = subKey;
            _valueName = valueName;
        }

        internal RegType Key
        {
            get { return _key; }
        }
        internal string SubKey
        {
            get { return _subKey; }
        }
        internal string ValueName
        {
            get { return _valueName; }
        }
    }

    /// <summary>
    /// Reads and writes registry values of type T; HKEY_LOCAL_MACHINE_X64 is the 64-bit view of
    /// HKEY_LOCAL_MACHINE.
    /// </summary>
    static class RegistryAccessor<T>
    {
        internal static T GetRegistryValue(RegistryInfo info, T defaultValue)
        {
            return GetRegistryValue(info.Key, info.SubKey, info.ValueName, defaultValue);
        }

        /// <summary>
        /// A missing key or value, or a value of another type, gives defaultValue.
        /// </summary>
        internal static T GetRegistryValue(RegType type, string subKey, string valueName, T defaultValue)
        {
            try
            {
                // The root and subkey are opened on every call and disposed at the end of the
                // using block, even on an early return.
                using (RegistryKey root = OpenRootKey(type))
                using (RegistryKey key = root.OpenSubKey(subKey))
                {
                    // OpenSubKey opens read-only and gives null for a missing subkey, which leads
                    // to defaultValue.
                    object value = (key == null) ? null : key.GetValue(valueName);
                    // The match is on the exact boxed type. A REG_DWORD comes back as int, so
                    // asking with T = uint gives defaultValue, not the number.
                    if (value is T)
                    {
                        return (T)value;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.outErrorLog(ex, "RegistryAccessor.GetRegistryValue caught an exception!");
            }
            return defaultValue;
        }

        /// <summary>
        /// The key is created when it does not exist yet. A DWORD holds an int, so a uint above
        /// Int32.MaxValue is written by its bits.
        /// </summary>
        internal static bool SetRegistryValue(RegType type, string subKey, string valueName, T value, RegistryValueKind kind)
        {
            try
            {
                // CreateSubKey opens the key for writing and creates any missing part of the path.
                using (RegistryKey root = OpenRootKey(type))
                using (RegistryKey key = root.CreateSubKey(subKey))
                {
                    // Example: the uint 0xFFFFFFFF becomes the int -1, which is stored as the
                    // DWORD bits FFFFFFFF. Values of any other type are passed through boxed.
                    key.SetValue(valueName, (value is uint) ? unchecked((int)(uint)(object)value) : (object)value, kind);
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.outErrorLog(ex, "RegistryAccessor.SetRegistryValue caught an exception!");
            }
            return false;
        }

        private static RegistryKey OpenRootKey(RegType type)
        {
            switch (type)
            {
                case RegType.HKEY_CURRENT_USER:
                    // The default view follows the process's bitness, so a 32-bit process sees the
                    // 32-bit view of the machine's keys.
                    return RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default);
                case RegType.HKEY_LOCAL_MACHINE:
                    return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
                case RegType.HKEY_LOCAL_MACHINE_X64:
                    return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                default:
                    // The callers catch this, so an unknown root is logged and ends as
                    // defaultValue or false.
                    throw new ArgumentException("Unknown registry root: " + type);
            }
        }
    }
}
