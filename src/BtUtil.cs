namespace OutlookAddin42010
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Winsock, the Bluetooth device picker, the desktop application's window and the native
    /// helper, BtUtil.dll, which publishes business cards itself.
    /// </summary>
    public static class BtUtil
    {
        [DllImport("ws2_32.dll")]
        public static extern int WSAStartup(ushort wVersionRequested, IntPtr lpWSAData);

        [DllImport("ws2_32.dll")]
        public static extern int WSACleanup();

        [DllImport("bthprops.cpl", SetLastError = true)]
        public static extern int BluetoothSelectDevices(IntPtr pbtsdp);

        [DllImport("bthprops.cpl")]
        public static extern int BluetoothSelectDevicesFree(IntPtr pbtsdp);

        [DllImport("kernel32.dll")]
        public static extern uint GetLastError();

        [DllImport("user32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern IntPtr FindWindowW(IntPtr lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("BtUtil.dll")]
        public static extern uint GetPublishBCWay2();

        [DllImport("BtUtil.dll")]
        public static extern int PublishBusinessCard(IntPtr pPublishBusinessCard);

        /// <summary>
        /// Low byte first, as Winsock's MAKEWORD: MakeWord(2, 2) asks for version 2.2.
        /// </summary>
        public static ushort MakeWord(byte low, byte high)
        {
            return (ushort)(low | (high << 8));
        }
    }

    /// <summary>
    /// WSADATA as a 32-bit process sees it: the description strings come before iMaxSockets.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class WSADATA
    {
        public ushort wVersion;
        public ushort wHighVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)]
        public string szDescription;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
        public string szSystemStatus;
        public ushort iMaxSockets;
        public ushort iMaxUdpDg;
        public IntPtr lpVendorInfo;
    }

    /// <summary>
    /// WSADATA as a 64-bit process sees it: the description strings come last.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class WSADATA64
    {
        public ushort wVersion;
        public ushort wHighVersion;
        public ushort iMaxSockets;
        public ushort iMaxUdpDg;
        public IntPtr lpVendorInfo;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)]
        public string szDescription;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
        public string szSystemStatus;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class BLUETOOTH_SELECT_DEVICE_PARAMS
    {
        public UInt32 dwSize;
        public UInt32 cNumOfClasses;
        public IntPtr prgClassOfDevices;
        // LPTStr is LPWSTR on Windows; Mono copies it, so StructureToPtr can free the old one.
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pszInfo;
        public IntPtr hwndParent;
        public int fForceAuthentication;
        public int fShowAuthenticated;
        public int fShowRemembered;
        public int fShowUnknown;
        public int fAddNewDeviceWizard;
        public int fSkipServicesPage;
        public DeviceCallback pfnDeviceCallback;
        public IntPtr pvParam;
        public UInt32 cNumDevices;
        public IntPtr pDevices;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct BLUETOOTH_COD_PAIRS
    {
        public UInt32 ulCODMask;
        public IntPtr pcszDescription;
    }

    /// <summary>
    /// Address holds the BLUETOOTH_ADDRESS union, least significant byte first; it is 8-byte
    /// aligned, hence the padding after dwSize.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class BLUETOOTH_DEVICE_INFO
    {
        public UInt32 dwSize;
        private UInt32 padding;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public Byte[] Address;
        public UInt32 ulClassofDevice;
        public int fConnected;
        public int fRemembered;
        public int fAuthenticated;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public UInt16[] stLastSeen;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public UInt16[] stLastUsed;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 248)]
        public string szName;
    }

    /// <summary>
    /// A device address, most significant byte first.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct BD_ADDR
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public Byte[] addr;
    }

    /// <summary>
    /// One card for the desktop application; the entry ID is held inline, since WM_COPYDATA
    /// copies bytes and not pointers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct ExportInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string id;
        public BD_ADDR addr;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public nuint dwData;
        public UInt32 cbData;
        public IntPtr lpData;
    }

    /// <summary>
    /// entryIds points to dwCount pointers to ANSI entry IDs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PublishBusinessCardStruct
    {
        public UInt32 dwCount;
        public IntPtr entryIds;
    }

    /// <summary>
    /// The dwData of the desktop application's WM_COPYDATA messages.
    /// </summary>
    public enum MessageType
    {
        ADD_PUBLISH_BUSINESSCARD_LIST = 1
    }
}
