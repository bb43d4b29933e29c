// The start of the Line Item info viewer: hosts ASP.NET in-process on src/ (the web root) and
// plays the host application's part: opens the viewer on a line item of a data file, applies
// each step to the living page and prints the page after each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Hosting;
using Welririx.UI.Web;

public static class Start
{
    private static readonly string[] s_steps = { "click", "answer", "close", "next", "previous" };

    public static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: Start.exe <data.xml> [<lineItemKey>] [click <id> | answer Yes|No | close <value ...> | next <key> | previous <key>] ...");
            return 2;
        }
        string webRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "src"));
        ViewerHost host = (ViewerHost)ApplicationHost.CreateApplicationHost(typeof(ViewerHost), "/", webRoot);

        int next = args.Length > 1 && !s_steps.Contains(args[1]) ? 2 : 1;
        string key = next == 2 ? args[1] : null;
        Console.WriteLine("=== open " + key);
        Console.WriteLine(host.Open(Path.GetFullPath(args[0]), "Welririx.Billing.ManageLineItemInfoviewerApplet", key));
        while (next < args.Length)
        {
            string action = args[next++];
            List<string> values = new List<string>();
            while (next < args.Length && !s_steps.Contains(args[next]) && (action == "close" || values.Count == 0)) values.Add(args[next++]);
            Console.WriteLine("=== " + action + " " + string.Join(" ", values));
            Console.WriteLine(values.Count == 0 && action != "close" ? "A step " + action + " needs a value." : host.Step(action, values.ToArray()));
        }
        return 0;
    }
}
