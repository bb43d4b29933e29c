// Test helper: drives the viewer through the same host as the start (ViewerHost in an ASP.NET
// application domain on src/), on tests/data.xml or a changed copy of it.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Hosting;
using System.Xml.Linq;
using Welririx.UI.Web;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Viewer
{
    private static readonly string s_folder = Path.GetDirectoryName(typeof(Viewer).Assembly.Location);
    private static readonly Lazy<ViewerHost> s_host = new Lazy<ViewerHost>(() => (ViewerHost)ApplicationHost.CreateApplicationHost(
        typeof(ViewerHost), "/", Path.GetFullPath(Path.Combine(s_folder, "..", "..", "src"))));

    /// <summary>What the host printed for the last step: the page, the calls to the host and the result.</summary>
    public string Page { get; private set; }

    /// <summary>Opens the viewer on the key, on the test data changed by the given change.</summary>
    public Viewer Open(string key, Action<XDocument> change = null)
    {
        XDocument data = XDocument.Load(Path.Combine(s_folder, "..", "data.xml"));
        change?.Invoke(data);
        string file = Path.GetTempFileName();
        data.Save(file);
        Page = s_host.Value.Open(file, "Welririx.Billing.ManageLineItemInfoviewerApplet", key);
        File.Delete(file);
        return this;
    }

    public Viewer Do(string action, params string[] values)
    {
        Page = s_host.Value.Step(action, values);
        return this;
    }

    public XDocument Data { get { return XDocument.Parse(s_host.Value.Data()); } }

    /// <summary>The value of the input of that ID.</summary>
    public string Value(string id)
    {
        Match match = Regex.Match(Page, "<input id=\"" + Regex.Escape(id) + "\" value=\"([^\"]*)\"");
        Assert.True(match.Success, "no input " + id);
        return match.Groups[1].Value;
    }

    /// <summary>The text of the label, link or text template of that ID.</summary>
    public string Text(string id)
    {
        Match match = Regex.Match(Page, "<(?:span|a|div) id=\"" + Regex.Escape(id) + "\"[^>]*>(.*?)</(?:span|a|div)>");
        Assert.True(match.Success, "no text " + id);
        return match.Groups[1].Value;
    }

    public bool Has(string id) { return Page.Contains("id=\"" + id + "\""); }

    public string Result { get { return Page.Split('\n').First(line => line.StartsWith("== result: ")); } }

    /// <summary>Sets an attribute of the row of the table whose key attribute holds the key.</summary>
    public static Action<XDocument> Set(string table, string key, string attribute, string value)
    {
        return data => data.Root.Elements(table).First(row => row.Attributes().First().Value == key).SetAttributeValue(attribute, value);
    }

    public static int Rows(XDocument data, string table, string attribute, string value)
    {
        return data.Root.Elements(table).Count(row => (string)row.Attribute(attribute) == value || (string)row.Element(attribute) == value);
    }
}
