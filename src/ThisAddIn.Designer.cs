namespace OutlookAddin42010 {
    
    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObjectAttribute(0)]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed partial class ThisAddIn : Microsoft.Office.Tools.Outlook.OutlookAddInBase {
        
        internal Microsoft.Office.Interop.Outlook.Application Application;
        
        /// <summary>
        /// The runtime's first call: takes Outlook's Application and makes this the add-in.
        /// </summary>
        protected override void Initialize() {
            this.Application = this.GetHostItem<Microsoft.Office.Interop.Outlook.Application>();
            Globals.ThisAddIn = this;
        }
        
        protected override void FinishInitialization() {
            this.InternalStartup();
            this.OnStartup();
        }
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed partial class ThisRibbonCollection {
        
        internal ThisRibbonCollection() {
        }
    }
}
