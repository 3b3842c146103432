namespace OutlookAddin42010
{
	using System;
	using Outlook = Microsoft.Office.Interop.Outlook;
	using Office = Microsoft.Office.Core;
	using Microsoft.Office.Tools.Outlook;
	using Microsoft.VisualStudio.Tools.Applications.Runtime;

	public sealed partial class ThisAddIn
	{
		/// <summary>
		/// Empty on purpose: all UI comes from the ribbon callbacks in OcmAddIn.
		/// </summary>
		private void ThisAddIn_Startup(object sender, System.EventArgs e)
		{
		}

		private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Hands Office the object whose ribbon callbacks the ribbon XML names.
		/// </summary>
		public override Office.IRibbonExtensibility CreateRibbonExtensibilityObject()
		{
			return new OcmAddIn(this.Application);
		}

		#region VSTO generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InternalStartup()
		{
			// Called by the VSTO runtime before Startup fires; the handlers must be attached here
			// for Startup and Shutdown to reach them.
			this.Startup += new System.EventHandler(ThisAddIn_Startup);
			this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
		}
		#endregion
	}
}
