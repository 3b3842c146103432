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
        // Each control carries its own Application, so a test sets the version the selection
        // reports independently of the one given at start.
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

        // Distinct counts a name once even if several attributes share it, so this is the number
        // of callback methods, not of attributes.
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
        // For contacts 1 and others 1 this builds [ContactItem("ID0"), object], a row that expects
        // the button visible but disabled.
        object[] items = Enumerable.Range(0, contacts).Select(i => (object)new Outlook.ContactItem("ID" + i))
            .Concat(Enumerable.Range(0, others).Select(i => new object())).ToArray();
        IRibbonControl control = Control(version, items);

        Assert.Equal("Push Business Card", ocmAddIn.OnGetLabel(control));
        Assert.Equal(contactMenuVisible, ocmAddIn.OnGetContactMenuVisible(control));
        Assert.Equal(visible, ocmAddIn.OnGetVisible(control));
        Assert.Equal(enabled, ocmAddIn.OnGetEnabled(control));
    }

    const string Phone = "00:11:22:33:44:55/0x5a020c/Phone";
    const string Headset = "66:77:88:99:AA:BB/0x240404/Headset";

    // Clicks the button for two contacts and one other item, with the stand-ins set as given,
    // and returns what the receiver that writes to the file named by outSetting received.
    static string[] Click(string devices, string way, string outSetting)
    {
        // GetTempFileName creates the file, so it is deleted at once; File.Exists below then shows
        // whether the receiver wrote anything, and an empty array means it did not.
        string path = Path.GetTempFileName();
        File.Delete(path);
        Environment.SetEnvironmentVariable("STUB_BT_DEVICES", devices);
        Environment.SetEnvironmentVariable("STUB_PUBLISH_BC_WAY", way);
        Environment.SetEnvironmentVariable(outSetting, path);
        try
        {
            ((OcmAddIn)Ribbon).OnPushBusinessCardClick(Control("14.0.0.4760",
                new Outlook.ContactItem("A1"), new object(), new Outlook.ContactItem("B2")));
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }
        finally
        {
            // Clearing the output setting keeps a later test's receiver from writing to this
            // deleted path; the other two settings are overwritten by every call.
            Environment.SetEnvironmentVariable(outSetting, null);
            File.Delete(path);
        }
    }

    [Fact]
    public void PickerPathSendsEachContactWithThePickedPhoneToTheDesktopApplication()
    {
        // The headset is listed first, yet only the phone's address comes out, paired with each
        // contact.
        Assert.Equal(new[] { "A1 00:11:22:33:44:55", "B2 00:11:22:33:44:55" },
            Click(Headset + ";" + Phone, null, "STUB_DESKTOP_APP_OUT"));
    }

    [Fact]
    public void PickerWithNoDeviceOfClassOneOrTwoSendsNothing()
    {
        Assert.Empty(Click(Headset, null, "STUB_DESKTOP_APP_OUT"));
    }

    [Fact]
    public void HelperPathHandsTheHelperOnlyTheContactsEntryIds()
    {
        // The plain object between A1 and B2 yields nothing, so only the two entry IDs arrive.
        Assert.Equal(new[] { "A1", "B2" }, Click(Phone, "1", "STUB_PUBLISH_BC_OUT"));
    }
}
