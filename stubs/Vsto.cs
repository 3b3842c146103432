// Stand-in for the VSTO runtime's Outlook add-in classes (Microsoft.Office.Tools.Outlook):
// the host calls Start with Outlook's Application when Outlook is up and Stop when it closes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Office.Tools.Outlook
{
    public abstract class OutlookAddInBase
    {
        private object hostApplication;

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        public void Start(object application)
        {
            hostApplication = application;
            Initialize();
            FinishInitialization();
        }

        public void Stop()
        {
            if (Shutdown != null)
            {
                Shutdown(this, EventArgs.Empty);
            }
        }

        protected T GetHostItem<T>()
        {
            return (T)hostApplication;
        }

        protected abstract void Initialize();

        protected abstract void FinishInitialization();

        protected void OnStartup()
        {
            if (Startup != null)
            {
                Startup(this, EventArgs.Empty);
            }
        }

        public virtual Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return null;
        }

        // This stand-in registers no form regions, so every lookup finds none.
        public IList<IFormRegion> GetFormRegions()
        {
            return new List<IFormRegion>();
        }

        public T GetFormRegions<T>(object window) where T : FormRegionReadOnlyCollection, new()
        {
            return new T();
        }
    }

    public interface IFormRegion
    {
    }

    public class FormRegionReadOnlyCollection : ReadOnlyCollection<IFormRegion>
    {
        public FormRegionReadOnlyCollection(IList<IFormRegion> list) : base(list)
        {
        }

        public FormRegionReadOnlyCollection() : base(new List<IFormRegion>())
        {
        }
    }
}

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    /// <summary>
    /// Marks the class the host starts.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int order)
        {
        }
    }
}
