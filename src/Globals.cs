/*
 * Gives process-wide static access to the add-in instance and to lazily built ribbon and
 * form-region collections, and declares a stdcall delegate type for native callbacks. ThisAddIn is
 * stored once. The form-region collection, and its indexers for explorer or inspector windows,
 * call back into that stored add-in. So the add-in must be assigned before FormRegions or either
 * indexer is first used.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Tools.Outlook;

namespace OutlookAddin42010
{
    /// <summary>
    /// Marshals as a stdcall native function pointer that takes two opaque pointers and returns an
    /// int, so a managed method of this shape can be handed to native code expecting such a
    /// callback.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate int DeviceCallback(IntPtr pvParam, IntPtr pDevice);
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
internal sealed class Globals {
    
    /// <summary>
    /// The private constructor means the class is used only through its static members.
    /// </summary>
    private Globals() {
    }
    
    private static global::OutlookAddin42010.ThisAddIn _ThisAddIn;
    
    internal static global::OutlookAddin42010.ThisAddIn ThisAddIn {
        get {
            return _ThisAddIn;
        }
        // Write-once: the first non-null assignment sticks, and any later assignment throws
        // NotSupportedException. Assigning null while still empty leaves the field empty, so a
        // later set still succeeds.
        set {
            if ((_ThisAddIn == null)) {
                _ThisAddIn = value;
            }
            else {
                throw new System.NotSupportedException();
            }
        }
    }
    
    private static global::OutlookAddin42010.ThisRibbonCollection _ThisRibbonCollection;
    
    internal static global::OutlookAddin42010.ThisRibbonCollection Ribbons {
        get {
            // Created on the first read and reused afterward, since nothing resets the field.
            if ((global::OutlookAddin42010.Globals._ThisRibbonCollection == null)) {
                global::OutlookAddin42010.Globals._ThisRibbonCollection = new global::OutlookAddin42010.ThisRibbonCollection();
            }
            return global::OutlookAddin42010.Globals._ThisRibbonCollection;
        }
    }
    
    private static global::OutlookAddin42010.ThisFormRegionCollection _ThisFormRegionCollection;
    
    internal static global::OutlookAddin42010.ThisFormRegionCollection FormRegions {
        get {
            // Built once from the add-in's form regions on the first read, so ThisAddIn must
            // already be set; later reads return the same collection without rebuilding it.
            if ((global::OutlookAddin42010.Globals._ThisFormRegionCollection == null)) {
                global::OutlookAddin42010.Globals._ThisFormRegionCollection = new global::OutlookAddin42010.ThisFormRegionCollection(global::OutlookAddin42010.Globals.ThisAddIn.GetFormRegions());
            }
            return global::OutlookAddin42010.Globals._ThisFormRegionCollection;
        }
    }
}

[System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class ThisFormRegionCollection : Microsoft.Office.Tools.Outlook.FormRegionReadOnlyCollection {
    public ThisFormRegionCollection(System.Collections.Generic.IList<Microsoft.Office.Tools.Outlook.IFormRegion> list)
                : 
                    base(list) {
    }
    /// <summary>
    /// Gets the form regions of one explorer window from the add-in, not from this collection's own
    /// list.
    /// </summary>
    internal WindowFormRegionCollection this[Microsoft.Office.Interop.Outlook.Explorer explorer] {
        get {
            return Globals.ThisAddIn.GetFormRegions<WindowFormRegionCollection>(explorer);
        }
    }
    internal WindowFormRegionCollection this[Microsoft.Office.Interop.Outlook.Inspector inspector] {
        get {
            return Globals.ThisAddIn.GetFormRegions<WindowFormRegionCollection>(inspector);
        }
    }
}

[System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class WindowFormRegionCollection : Microsoft.Office.Tools.Outlook.FormRegionReadOnlyCollection {
    public WindowFormRegionCollection()
                : 
        base() {
    }
}
}
