// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): only the members the
// add-in calls, with constructors so that a host can make a selection.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
    public class Application
    {
        public Application(string version)
        {
            Version = version;
        }

        public string Version { get; private set; }
    }

    public class Selection
    {
        private readonly List<object> items;

        public Selection(Application application, params object[] items)
        {
            Application = application;
            this.items = new List<object>(items);
        }

        public Application Application { get; private set; }

        public int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// 1-based, as Outlook's is.
        /// </summary>
        public object this[int index]
        {
            get { return items[index - 1]; }
        }
    }

    public class ContactItem
    {
        public ContactItem(string entryID)
        {
            EntryID = entryID;
        }

        public string EntryID { get; private set; }
    }

    public class Explorer
    {
    }

    public class Inspector
    {
    }
}
