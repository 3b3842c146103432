// Does Outlook's and the VSTO runtime's part: starts the add-in, reads its ribbon XML, asks each
// button's callbacks about a selection made from the command line, clicks a button on request as
// Office does, then shuts the add-in down.
//
// Usage: Example.exe <Outlook version> [contact=<entry ID> | <other item>]... [click=<button id>]
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Office.Core;
using OutlookAddin42010;
using Outlook = Microsoft.Office.Interop.Outlook;

class Program
{
    static void Main(string[] args)
    {
        var application = new Outlook.Application(args[0]);
        var addIn = new ThisAddIn();
        addIn.Start(application);
        IRibbonExtensibility ribbon = addIn.CreateRibbonExtensibilityObject();
        XDocument ui = XDocument.Parse(ribbon.GetCustomUI("Microsoft.Outlook.Explorer"));
        Call(ribbon, (string)ui.Root.Attribute("onLoad"), new RibbonUI());

        string click = args.Where(a => a.StartsWith("click=")).Select(a => a.Substring(6)).FirstOrDefault();
        object[] items = args.Skip(1).Where(a => !a.StartsWith("click="))
            .Select(a => a.StartsWith("contact=") ? new Outlook.ContactItem(a.Substring(8)) : (object)a).ToArray();
        var selection = new Outlook.Selection(application, items);
        foreach (XElement button in ui.Descendants(ui.Root.Name.Namespace + "button"))
        {
            var control = new RibbonControl((string)button.Attribute("id"), selection);
            object label = Call(ribbon, (string)button.Attribute("getLabel"), control);
            bool visible = (bool)Call(ribbon, (string)button.Attribute("getVisible"), control);
            bool enabled = (bool)Call(ribbon, (string)button.Attribute("getEnabled"), control);
            Console.WriteLine("{0}: label \"{1}\", visible {2}, enabled {3}", control.Id, label, visible, enabled);
            if (control.Id == click && visible && enabled)
            {
                Console.WriteLine("clicked " + control.Id);
                Call(ribbon, (string)button.Attribute("onAction"), control);
                PrintReceived("desktop application", "STUB_DESKTOP_APP_OUT");
                PrintReceived("native helper", "STUB_PUBLISH_BC_OUT");
            }
        }
        addIn.Stop();
    }

    static object Call(object ribbon, string callback, object argument)
    {
        return ribbon.GetType().GetMethod(callback).Invoke(ribbon, new[] { argument });
    }

    // Prints, then clears, what a stand-in wrote to the file its setting names.
    static void PrintReceived(string receiver, string setting)
    {
        string path = Environment.GetEnvironmentVariable(setting);
        if (path != null && File.Exists(path))
        {
            foreach (string line in File.ReadAllLines(path))
            {
                Console.WriteLine(receiver + " received: " + line);
            }
            File.Delete(path);
        }
    }

    class RibbonUI : IRibbonUI
    {
    }
}
