// Stand-in for Office's ribbon interfaces (Microsoft.Office.Core), and the plain control that
// the host hands to the ribbon callbacks.
namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonUI
    {
    }

    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
    }

    public class RibbonControl : IRibbonControl
    {
        public RibbonControl(string id, object context)
        {
            Id = id;
            Context = context;
        }

        public string Id { get; private set; }
        public object Context { get; private set; }
    }
}
