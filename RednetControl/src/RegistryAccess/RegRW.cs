/*
 * Reads and writes DWORD, boolean and string values under HKEY_LOCAL_MACHINE through advapi32
 * P/Invoke, asking for the 32-bit registry view. Each call opens the key with only the access it
 * needs, does one query or set, and closes the handle. It returns true only when both the open and
 * the value call return 0. Booleans are stored as a DWORD of 0 or 1. On failure the out values
 * keep their defaults: 0, false or an empty string.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace RednetControl.RegistryAccess
{
    class RegRW
    {
        #region Registry API Declarations
        //Predefined Registry Handles
        static UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);

        //REGSAM securKey values
        static int WOW64_32 = 0x0200;
        //Value Types
        static uint REG_SZ = 1;
        /// <summary>
        /// Win32 registry value type codes, passed to RegSetValueEx and RegQueryValueEx.
        /// </summary>
        static uint REG_DWORD = 4;

        /// <summary>
        /// Access rights, each OR-ed with WOW64_32 so every open targets the 32-bit view.
        /// </summary>
        static int KEY_QUERY_VALUE = 1;
        static int KEY_SET_VALUE = 2;

        /// <summary>
        /// Each import returns a Win32 error code, where 0 means success. With the default ANSI
        /// marshalling, the value functions use their single-byte-string entry points.
        /// </summary>
        [DllImport("advapi32.dll")]
        public static extern int RegOpenKeyEx(UIntPtr hkey, string subkey,
			int uloptions, int samDesired, out UIntPtr hkResult);

        [DllImport("advapi32.dll")]
        public static extern int RegQueryValueEx(UIntPtr hkey, string subkey, int reserved,
		    ref uint lptype, [Out] byte[] lpData, ref int lpcbData);

        [DllImport("advapi32.dll")]
        public static extern int RegSetValueEx(UIntPtr hkey, string subkey, int reserved,
            uint dtype, [In] byte[] lpdata, int cbData);

        [DllImport("advapi32.dll")]
        public static extern int RegCloseKey(UIntPtr hkey);
        #endregion

        #region DWORD API
        public static bool SetRegDWORD(string KeyPath, string Keyname, uint DWordValue) 
        {
            bool success = false;
            UIntPtr regKeyHandle;

            int regresult = RegOpenKeyEx(HKEY_LOCAL_MACHINE, KeyPath, 0, 
                WOW64_32 | KEY_SET_VALUE, out regKeyHandle);
            if (regresult == 0)
            {
                uint dtype = REG_DWORD;
                // The DWORD is packed least significant byte first. For example, 0x12345678
                // becomes 78 56 34 12.
                byte[] lpdata = new byte[] { (byte)(DWordValue & 0xff), 
                 (byte)((DWordValue >> 8) & 0xff), (byte)((DWordValue >> 16) & 0xff),
                    (byte)((DWordValue >> 24) & 0xff)};
                int cbData = 4;
                regresult = RegSetValueEx(regKeyHandle, Keyname, 0, dtype, lpdata, cbData);
                if (regresult == 0)
                {
                    success = true;
                }
                RegCloseKey(regKeyHandle);
            }
            return success;
        }

        public static bool GetRegDWORD(string KeyPath, string Keyname, out uint OutValue)
        {
            bool success = false;
            OutValue = 0;
            UIntPtr regKeyHandle;
            int regresult = RegOpenKeyEx(HKEY_LOCAL_MACHINE, KeyPath, 0,
                			WOW64_32 | KEY_QUERY_VALUE, out regKeyHandle);
            if (regresult == 0)
            {
                uint dtype = REG_DWORD;
                // The query overwrites dtype with the stored type, which is not consulted
                // afterwards. A value longer than 16 bytes makes the query fail, so false is
                // returned.
                byte[] lpByte = new byte[16];
                int cBytes = 16;
                regresult = RegQueryValueEx(regKeyHandle, Keyname, 0, ref dtype,
                    lpByte, ref cBytes);
                if (regresult == 0)
                {
                    // Reverses the packing in SetRegDWORD. Bytes 78 56 34 12 give 0x12345678.
                    OutValue = (uint)(lpByte[0] | lpByte[1] << 8 | lpByte[2] <<16 | lpByte[3] << 24);
                    success = true;
                }
                RegCloseKey(regKeyHandle);
            }
            return success;
        }
        #endregion

        #region BOOL API
        public static bool SetRegBOOL(string KeyPath, string Keyname, bool BoolValue)
        {
            uint val = (uint)(BoolValue ? 1 : 0);
            return SetRegDWORD(KeyPath, Keyname, val);
        }

        public static bool GetRegBOOL(string KeyPath, string Keyname, out bool BoolValue)
        {
            uint dwordResult;
            BoolValue = false;
            bool success = GetRegDWORD(KeyPath, Keyname, out dwordResult);
            if (success)
            {
                // Any nonzero DWORD reads as true.
                BoolValue = (dwordResult != 0);
            }
            return success;
        }
        #endregion

        #region String API
        public static bool GetRegString(string keypath, string key, out string sVal)
        {
            sVal = "";
            bool success = false;
            UIntPtr regKeyHandle;

            int regresult = RegOpenKeyEx(HKEY_LOCAL_MACHINE, keypath, 0,
           				WOW64_32 | KEY_QUERY_VALUE, out regKeyHandle);
            if (regresult == 0)
            {
                uint dtype = REG_SZ;
                // Values over 256 bytes make the query fail. On success cBytes holds the stored
                // length, including the terminating zero.
                byte[] lpData = new byte[256];
                int cBytes = 256;
                regresult = RegQueryValueEx(regKeyHandle, key, 0, ref dtype,
                    lpData, ref cBytes);
                if (regresult == 0)
                {
                    sVal = Encoding.UTF8.GetString(lpData);
                    // The whole buffer is decoded, then the terminator is cut off. For example,
                    // "abc" is stored as 4 bytes, so cBytes is 4 and "abc" is kept.
                    sVal = sVal.Substring(0, cBytes - 1);
                    success = true;
                }
                RegCloseKey(regKeyHandle);
            }
            return success;
        }

        public static bool SetRegString(string keypath, string key, string sVal)
        {
            bool bSuccess = false;
            UIntPtr regKeyHandle;
            int regresult = RegOpenKeyEx(HKEY_LOCAL_MACHINE, keypath, 0,
                            WOW64_32 | KEY_SET_VALUE, out regKeyHandle);
            if (regresult == 0)
            {
                uint dtype = REG_SZ;
                // One extra byte for the terminating zero, which is counted in cbData. "abc" is
                // written as 4 bytes.
                byte[] lpdata = new byte[sVal.Length + 1];
                Encoding.ASCII.GetBytes(sVal).CopyTo(lpdata, 0);
                lpdata[sVal.Length] = 0;
                int cbData = lpdata.Length ;
                regresult = RegSetValueEx(regKeyHandle, key, 0, dtype, lpdata, cbData);
                if (regresult == 0)
                {
                    bSuccess = true;
                }
                RegCloseKey(regKeyHandle);
            }
            return bSuccess; 
        }
        #endregion
    }
}
