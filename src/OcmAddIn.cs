/*
 * Supplies Outlook's ribbon XML and the callbacks for a Push Business Card command shown on
 * contact selections. The visibility and enablement callbacks inspect the control's Selection
 * context and the host's major version. The click handler asks BtUtil which of two publishing
 * paths to take. One path packs contact entry IDs into a native struct of ANSI string pointers and
 * passes it to BtUtil.PublishBusinessCard. The other shows a Bluetooth device picker, takes the
 * chosen device's address, and sends each contact's ID with that address to another window through
 * WM_COPYDATA.
 */
namespace OutlookAddin42010
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Microsoft.Office.Core;
    using Outlook = Microsoft.Office.Interop.Outlook;
    using System.IO;
    using System.Reflection;
    using System.Collections.Generic;

    /// <summary>
    /// Exposed to COM because Office calls IRibbonExtensibility and the callbacks named in the
    /// ribbon XML through COM.
    /// </summary>
    [ComVisible(true)]
    public class OcmAddIn :  IRibbonExtensibility
    {
        /// <summary>
        /// WM_COPYDATA lets the receiving window read the COPYDATASTRUCT buffer while the
        /// synchronous SendMessage call is in progress.
        /// </summary>
        private const int WM_COPYDATA = 0x004A;

        /// <summary>
        /// Stored by Ribbon_Load when Office loads the ribbon.
        /// </summary>
        private IRibbonUI ribbon;
        private Outlook.Application m_OlApplication;

        public OcmAddIn( Microsoft.Office.Interop.Outlook.Application application )
        {
            m_OlApplication = application;
        }

        /// <summary>
        /// Does nothing unless the context is a non-empty Selection. A result of 0 from
        /// BtUtil.GetPublishBCWay2 picks the Bluetooth picker and WM_COPYDATA route, and any other
        /// value picks the native PublishBusinessCard route. Exceptions from either route are shown
        /// in a message box instead of reaching Outlook.
        /// </summary>
        public void OnPushBusinessCardClick(IRibbonControl control)
        {
            if (control.Context is Outlook.Selection)
            {
                Outlook.Selection selection = control.Context as Outlook.Selection;
                if (selection.Count > 0)
                {
                    try
                    {
                        uint iMethod = BtUtil.GetPublishBCWay2();
                        if( iMethod  == 0 )
                        {
                            DoOpp( selection );
                        }
                        else
                        {
                            DoOpp2(selection);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        MessageBox.Show("Error : " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Enabled only when every item in a non-empty Selection is a ContactItem; a single mail
        /// item among three contacts disables the command. Outlook collections are 1-based, hence j
        /// runs from 1 to Count.
        /// </summary>
        public bool OnGetEnabled(IRibbonControl control)
        {
            if (control.Context is Outlook.Selection)
            {
                Outlook.Selection selection = control.Context as Outlook.Selection;
                if (selection.Count > 0)
                {
                    bool bIsAllContacts = true;
                    for (int j = 1; j <= selection.Count; j++)
                    {
                        Outlook.ContactItem contact = selection[j] as Outlook.ContactItem;
                        if (contact == null )
                        {
                            bIsAllContacts = false;
                            break;
                        }
                    }
                    if( bIsAllContacts == true )
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Visible for any Selection context whose host major version, parsed from the text before
        /// the first dot, is 14 or higher; for example "14.0.6023.1000" gives 14. The selection's
        /// contents are not checked.
        /// </summary>
        public bool OnGetContactMenuVisible(IRibbonControl control)
        {
            if (control.Context is Outlook.Selection)
            {
                Outlook.Selection selection = control.Context as Outlook.Selection;
                string strVersion = selection.Application.Version;
                int iPos = strVersion.IndexOf('.');
                int iMajor = int.Parse(strVersion.Substring(0, iPos));
                if (iMajor >= 14)
                    return true;
            }
            return false;
        }

        public string OnGetLabel(IRibbonControl control)
        {
            return "Push Business Card";
        }

        /// <summary>
        /// Needs only one ContactItem anywhere in the selection, unlike OnGetEnabled. A mixed
        /// selection therefore shows the command, but it stays greyed out. Hosts below major
        /// version 14 and non-Selection contexts hide it.
        /// </summary>
        public bool OnGetVisible(IRibbonControl control)
        {
            bool bHasContact = false;
            if (control.Context is Outlook.Selection)
            {
                Outlook.Selection selection = control.Context as Outlook.Selection;
                string strVersion = selection.Application.Version;
                int iPos = strVersion.IndexOf('.');
                int iMajor = int.Parse(strVersion.Substring(0, iPos));
                if (iMajor < 14)
                    return false;
                if (selection.Count > 0)
                {
                    for (int i = 1; i <= selection.Count; i++)
                    {
                        Outlook.ContactItem contact = selection[i] as Outlook.ContactItem;
                        if ( contact != null )
                        {
                            bHasContact = true;
                            break;
                        }
                    }
                }
            }
            return bHasContact; 
        }

        /// <summary>
        /// Replaces bits 8-12 of a class-of-device value with mask and keeps every other bit; for
        /// example, cod 0x0000 with mask 2 gives 0x0200.
        /// </summary>
        private void SetCodMajor(ref int cod, int mask)
        {
            cod = (cod & ~0x1F00) | 
                    (mask << 8);
        }

        /// <summary>
        /// Collects the EntryIDs of contact items only, mapping the 0-based loop onto 1-based
        /// Selection indexes. If any IDs remain, it builds a native array of pointers to ANSI
        /// copies of them. For example, three IDs give a block of three pointer-sized slots. That
        /// array and the count go into PublishBusinessCardStruct, whose pointer is passed to
        /// BtUtil.PublishBusinessCard. Everything is freed once that call returns, so the callee
        /// must not keep the pointers.
        /// </summary>
        private void DoOpp2(Outlook.Selection selection)
        {
            int count = selection.Count;
            List<string> idList = new List<string>();
            for (int i = 0; i < count; i++)
            {
                Outlook.ContactItem contact = selection[i + 1] as Outlook.ContactItem;
                if (contact == null)
                {
                    continue;
                }
                idList.Add( contact.EntryID );
				
            }

            if (idList.Count > 0)
            {
                PublishBusinessCardStruct structBC = new PublishBusinessCardStruct();
                structBC.dwCount = (uint)idList.Count;

                // Pointer width, 4 or 8 bytes, so the slot offsets match the process bitness.
                int size = Marshal.SizeOf(default(IntPtr));
                structBC.entryIds = Marshal.AllocHGlobal(size * (int)structBC.dwCount);

                List<IntPtr> listIdPtr = new List<IntPtr>();

                for (int i = 0; i < idList.Count; i++)
                {
                    IntPtr idPtr = Marshal.StringToHGlobalAnsi(idList[i]);
                    Marshal.WriteIntPtr(structBC.entryIds + i * size, idPtr);
                    listIdPtr.Add(idPtr);
                }

                IntPtr ptrBC = Marshal.AllocHGlobal(Marshal.SizeOf(structBC));
                Marshal.StructureToPtr(structBC, ptrBC, true);

                BtUtil.PublishBusinessCard(ptrBC);

                for( int i=0; i < listIdPtr.Count; i++ )
                {
                    IntPtr idPtr = listIdPtr[i];
                    Marshal.FreeHGlobal(idPtr);
                }
                Marshal.FreeHGlobal(structBC.entryIds);
                Marshal.FreeHGlobal(ptrBC);
            }

        }

        /// <summary>
        /// Before anything else, calls BtUtil.WSAStartup asking for version 2.2 with a data block
        /// sized for the process bitness. It stops unless the call returns 0 and the version read
        /// back is 2.2.
        /// </summary>
        private void DoOpp(Outlook.Selection selection)
        {
            IntPtr ptrWSAData;
            int iRet;

            // The startup data layout differs between 32- and 64-bit processes, so the struct type
            // chosen here decides the buffer size.
            if( IntPtr.Size == 4 )
            {
                WSADATA wsaData = new WSADATA();
                ptrWSAData = Marshal.AllocHGlobal(Marshal.SizeOf(wsaData));
                Marshal.StructureToPtr(wsaData, ptrWSAData, false);
                iRet = BtUtil.WSAStartup(BtUtil.MakeWord(2, 2), ptrWSAData);
                // A nonzero result means startup did not succeed, so no WSACleanup is called
                // before returning.
                if (iRet != 0)
                {
                    Marshal.FreeHGlobal(ptrWSAData);
                    return;
                }
                Marshal.PtrToStructure(ptrWSAData, wsaData);
                // Any other version undoes the successful startup with WSACleanup before leaving.
                if (wsaData.wVersion != BtUtil.MakeWord(2, 2))
                {
                    Marshal.FreeHGlobal(ptrWSAData);
                    BtUtil.WSACleanup();
                    return;
                }
                Marshal.FreeHGlobal(ptrWSAData);

            }
            else
            if (IntPtr.Size > 4 )
            {
                WSADATA64 wsaData = new WSADATA64();
                ptrWSAData = Marshal.AllocHGlobal(Marshal.SizeOf(wsaData));
                Marshal.StructureToPtr(wsaData, ptrWSAData, false);
                iRet = BtUtil.WSAStartup(BtUtil.MakeWord(2, 2), ptrWSAData);
                if (iRet != 0)
                {
                    Marshal.FreeHGlobal(ptrWSAData);
                    return;
                }
                Marshal.PtrToStructure(ptrWSAData, wsaData);
                if ( wsaData.wVersion != BtUtil.MakeWord(2, 2) )
                {
                    Marshal.FreeHGlobal(ptrWSAData);
                    BtUtil.WSACleanup();
                    return;
                }
                Marshal.FreeHGlobal(ptrWSAData);
            }
            else
            {
                return;
            }

            BD_ADDR bda = new BD_ADDR();
            bda.addr = new Byte[6];
            
            // dwSize must equal the marshaled size of the struct, and two class-of-device filters
            // are supplied.
            BLUETOOTH_SELECT_DEVICE_PARAMS selDevParams = new BLUETOOTH_SELECT_DEVICE_PARAMS();
            int selDevParamsSize = Marshal.SizeOf(selDevParams);
            selDevParams.dwSize = (UInt32)selDevParamsSize;
            selDevParams.cNumOfClasses = 2;
            BLUETOOTH_COD_PAIRS[] codArray = new BLUETOOTH_COD_PAIRS[2];
            codArray[0] = new BLUETOOTH_COD_PAIRS();
            // Sets only the major-class bits 8-12 of each filter, to 1 and 2: 1u << 8 gives 0x0100
            // and 2u << 8 gives 0x0200. In the Bluetooth class-of-device layout these are the
            // computer and phone major classes.
            codArray[0].ulCODMask = (codArray[0].ulCODMask & ~0x1F00u) | (1u << 8);
            codArray[1] = new BLUETOOTH_COD_PAIRS();
            codArray[1].ulCODMask = (codArray[1].ulCODMask & ~0x1F00u) | (2u << 8);
    

            int codArraySize = Marshal.SizeOf(codArray[0]);
            
            // The two filters are copied into one contiguous native block, with the second at an
            // offset of one struct size, forming the array the picker reads.
            selDevParams.prgClassOfDevices = Marshal.AllocHGlobal(codArraySize * 2);
            Marshal.StructureToPtr(codArray[0], selDevParams.prgClassOfDevices, false);
            Marshal.StructureToPtr(codArray[1], selDevParams.prgClassOfDevices + codArraySize, false);

            selDevParams.pszInfo = String.Empty;
            selDevParams.hwndParent = IntPtr.Zero;
            selDevParams.fForceAuthentication = 0;
            // Lists authenticated, remembered and unknown devices, with no forced authentication,
            // no add-device wizard and no skipping of the services page.
            selDevParams.fShowAuthenticated = 1;
            selDevParams.fShowRemembered = 1;
            selDevParams.fShowUnknown = 1;
            selDevParams.fAddNewDeviceWizard = 0;
            selDevParams.fSkipServicesPage = 0;
            selDevParams.pvParam = IntPtr.Zero;
            selDevParams.pDevices = IntPtr.Zero;
            selDevParams.cNumDevices = 0;

            IntPtr ptrSelDevParams = Marshal.AllocHGlobal(selDevParamsSize);
            Marshal.StructureToPtr(selDevParams, ptrSelDevParams, false);

            // A zero return ends the operation. The GetLastError result is ignored, and the
            // session and both buffers are released before returning.
            if (BtUtil.BluetoothSelectDevices(ptrSelDevParams) == 0)
            {
                BtUtil.GetLastError();
                BtUtil.WSACleanup();
                Marshal.FreeHGlobal(selDevParams.prgClassOfDevices);
                Marshal.FreeHGlobal(ptrSelDevParams);
                return;
            }

            // Reading the struct back picks up cNumDevices and pDevices as filled in by the
            // picker.
            Marshal.PtrToStructure(ptrSelDevParams, selDevParams);

            if (selDevParams.cNumDevices == 0 || selDevParams.pDevices == IntPtr.Zero)
            {
                BtUtil.WSACleanup();
                Marshal.FreeHGlobal(selDevParams.prgClassOfDevices);
                Marshal.FreeHGlobal(ptrSelDevParams);
                return;
            }

            BLUETOOTH_DEVICE_INFO devInfo = new BLUETOOTH_DEVICE_INFO();

            devInfo.dwSize = (uint)Marshal.SizeOf(devInfo);

            // Only the first returned device is read, even if the picker returned several.
            Marshal.PtrToStructure( selDevParams.pDevices, devInfo );

            // Copies the six address bytes in reverse order, so Address[0] lands in addr[5]; for
            // example, 01 02 03 04 05 06 becomes 06 05 04 03 02 01.
            bda.addr[0] = devInfo.Address[5];
            bda.addr[1] = devInfo.Address[4];
            bda.addr[2] = devInfo.Address[3];
            bda.addr[3] = devInfo.Address[2];
            bda.addr[4] = devInfo.Address[1];
            bda.addr[5] = devInfo.Address[0];


            // Writes the updated struct back so BluetoothSelectDevicesFree receives the returned
            // device list. The session can end here because the address has already been copied
            // into bda.
            Marshal.StructureToPtr(selDevParams, ptrSelDevParams, true);
            BtUtil.BluetoothSelectDevicesFree(ptrSelDevParams);
            BtUtil.WSACleanup();

            Marshal.FreeHGlobal(selDevParams.prgClassOfDevices);
            Marshal.FreeHGlobal(ptrSelDevParams);

            // Finds the receiving window by its exact title; if no such window exists, nothing is
            // sent.
            IntPtr hwndApp = BtUtil.FindWindowW( IntPtr.Zero, "MAIN_WND-{8284F5C4-FF95-4f7d-AE6A-7D59BDADF7BF}" );
            if (hwndApp != IntPtr.Zero )
            {
                int count = selection.Count;
                // Sized for every selection item, although only contacts are written, so the block
                // can be larger than the data sent.
                IntPtr exportInfoArray = Marshal.AllocHGlobal(count*Marshal.SizeOf(new ExportInfo()));

                List<ExportInfo> exportInfoList = new List<ExportInfo>();

                for (int i = 0; i < count; i++)
                {
                    // Each contact becomes one ExportInfo holding its EntryID and its own copy of
                    // the six-byte device address.
                    Outlook.ContactItem contact = selection[i + 1] as Outlook.ContactItem;
                    if (contact == null)
                    {
                        continue;
                    }
                    ExportInfo exportInfo = new ExportInfo();
                    exportInfo.id = contact.EntryID;
                    exportInfo.addr = new BD_ADDR();
                    exportInfo.addr.addr = new Byte[6];
                    for( int j=0; j < 6; j++ )
                    {
                        exportInfo.addr.addr[ j ] = bda.addr[ j ];
                    }
                    exportInfoList.Add(exportInfo);
                }
                if (exportInfoList.Count > 0)
                {
                    for (int i = 0; i < exportInfoList.Count; i++)
                    {
                        // Entries are packed back to back, each starting at i times the marshaled
                        // ExportInfo size.
                        Marshal.StructureToPtr(exportInfoList[i], exportInfoArray + i * Marshal.SizeOf(exportInfoList[i]), true);
                    }
                    COPYDATASTRUCT copyInfo = new COPYDATASTRUCT();
                    copyInfo.dwData = (uint)MessageType.ADD_PUBLISH_BUSINESSCARD_LIST;
                    copyInfo.lpData = exportInfoArray;
                    // cbData covers only the written entries; for example, two contacts in a
                    // five-item selection give twice the ExportInfo size.
                    copyInfo.cbData = (uint)(exportInfoList.Count * Marshal.SizeOf(new ExportInfo()));

                    IntPtr ptrcopyInfo = Marshal.AllocHGlobal(Marshal.SizeOf(copyInfo));
                    Marshal.StructureToPtr(copyInfo, ptrcopyInfo, true);

                    // SendMessage returns only after the receiver has handled WM_COPYDATA, so both
                    // buffers can be freed right after it.
                    BtUtil.SendMessage(hwndApp, WM_COPYDATA, IntPtr.Zero, ptrcopyInfo);

                    Marshal.FreeHGlobal(exportInfoArray);
                    Marshal.FreeHGlobal(ptrcopyInfo);
                }

            }

            return;
        }

        /// <summary>
        /// Returns the same embedded ribbon XML for every ribbon ID, or null when that resource is
        /// absent.
        /// </summary>
        public string GetCustomUI(string ribbonID)
        {
            return GetResourceText("OutlookAddin42010.OcmAddIn.xml");
        }

        public void Ribbon_Load(IRibbonUI ribbonUI)
        {
            this.ribbon = ribbonUI;
        }

        /// <summary>
        /// Matches the manifest resource name case-insensitively and reads the whole stream as
        /// text. StreamReader's default UTF-8 decoding with byte-order-mark detection applies.
        /// Returns null if no name matches.
        /// </summary>
        private static string GetResourceText(string resourceName)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }
            return null;
        }

    }
}
