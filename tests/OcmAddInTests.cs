using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Office.Core;
using OutlookAddin42010;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

public class OcmAddInTests
{
    // Globals.ThisAddIn can be set once per process, so every test shares this start.
    static readonly IRibbonExtensibility Ribbon = Start();

    static IRibbonExtensibility Start()
    {
        var addIn = new ThisAddIn();
        addIn.Start(new Outlook.Application("14.0.0.4760"));
        return addIn.CreateRibbonExtensibilityObject();
    }

    static IRibbonControl Control(string version, params object[] items)
    {
        return new RibbonControl("PushBusinessCard", new Outlook.Selection(new Outlook.Application(version), items));
    }

    [Fact]
    public void StartedAddInHandsOutOcmAddInWithEveryCallbackItsXmlNames()
    {
        OcmAddIn ocmAddIn = Assert.IsType<OcmAddIn>(Ribbon);
        XDocument ui = XDocument.Parse(ocmAddIn.GetCustomUI("Microsoft.Outlook.Explorer"));
        string[] callbacks = ui.Descendants().Attributes()
            .Where(a => a.Name.LocalName.StartsWith("on") || a.Name.LocalName.StartsWith("get"))
            .Select(a => a.Value).Distinct().ToArray();

        Assert.Equal(6, callbacks.Length);
        Assert.All(callbacks, name => Assert.NotNull(typeof(OcmAddIn).GetMethod(name)));
    }

    [Theory]
    [InlineData("14.0.0.4760", 2, 0, true, true, true)]
    [InlineData("14.0.0.4760", 1, 1, true, true, false)]
    [InlineData("14.0.0.4760", 0, 1, true, false, false)]
    [InlineData("12.0.6425.1000", 2, 0, false, false, true)]
    public void ButtonStateFollowsVersionAndContacts(string version, int contacts, int others,
        bool contactMenuVisible, bool visible, bool enabled)
    {
        var ocmAddIn = (OcmAddIn)Ribbon;
        object[] items = Enumerable.Range(0, contacts).Select(i => (object)new Outlook.ContactItem("ID" + i))
            .Concat(Enumerable.Range(0, others).Select(i => new object())).ToArray();
        IRibbonControl control = Control(version, items);

        Assert.Equal("Push Business Card", ocmAddIn.OnGetLabel(control));
        Assert.Equal(contactMenuVisible, ocmAddIn.OnGetContactMenuVisible(control));
        Assert.Equal(visible, ocmAddIn.OnGetVisible(control));
        Assert.Equal(enabled, ocmAddIn.OnGetEnabled(control));
    }
}
