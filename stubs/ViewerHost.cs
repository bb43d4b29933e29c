// Stand-in for the host application's web server and pop-up window: it runs in the ASP.NET
// application domain on the web root, keeps one applet and its living page for the life of the
// viewer, applies each user action to them and renders the page with what the applet asked of
// the host. Not the product's code.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
    public class ViewerHost : MarshalByRefObject
    {
        private InfoViewerApplet m_applet;

        public override object InitializeLifetimeService() { return null; }

        /// <summary>Reads the data file, creates the applet for the data file's user and calls its InitView with the key.</summary>
        public string Open(string dataFile, string moniker, string key)
        {
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            Database.Load(dataFile);
            System.Data.DataTable users = Database.Table("User");
            string accessIds = users == null || users.Rows.Count == 0 ? "" : Database.Str(users.Rows[0], "AccessIDs");
            UserContext user = new UserContext(accessIds.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse));
            m_applet = (InfoViewerApplet)ServerApplication.NewComponent(moniker, user);
            return Run(() => Fire("InitView", key));
        }

        /// <summary>Applies one user action: click &lt;id&gt;, answer &lt;Yes|No&gt;, close &lt;values&gt;, next &lt;key&gt; or previous &lt;key&gt;.</summary>
        public string Step(string action, string[] values)
        {
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            switch (action)
            {
                case "click": return Run(() => Click(values[0]));
                case "answer": return Run(() => Call(ref m_applet.Answer, values[0]));
                case "close": return Run(() => Call(ref m_applet.ChildClose, values));
                case "next": return Run(() => m_applet.InfoNextButtonClicked(values[0], false));
                case "previous": return Run(() => m_applet.InfoPreviousButtonClicked(values[0], false));
                default: return "Unknown step " + action;
            }
        }

        /// <summary>The database as it stands, as XML.</summary>
        public string Data() { return Database.Data.GetXml(); }

        private string Run(Func<Result> action)
        {
            m_applet.Calls.Clear();
            NewContext();
            Result result = Guard(action);
            if (m_applet.WindowUrl != null) result += Guard(OpenWindow);
            result += ShowNewTabPanes();
            return Render(result);
        }

        /// <summary>Opens the page the applet asked for; its load calls the applet's InitialLoad.</summary>
        private Result OpenWindow()
        {
            AppletPage page = (AppletPage)BuildManager.CreateInstanceFromVirtualPath(m_applet.WindowUrl, typeof(Page));
            m_applet.WindowUrl = null;
            page.Applet = m_applet;
            m_applet.Page = page;
            Result loaded = Result.Success;
            page.Load += (sender, e) => loaded += Guard(m_applet.InitialLoad);
            m_applet.InViewPage = true;
            try { page.ProcessRequest(HttpContext.Current); }
            finally { m_applet.InViewPage = false; }
            return loaded;
        }

        /// <summary>Shows the first visible tab page of each tab pane new on the page, as a click would.</summary>
        private Result ShowNewTabPanes()
        {
            Result result = Result.Success;
            TabPane pane;
            while (m_applet.Page != null && (pane = InfoViewerApplet.All(m_applet.Page).OfType<TabPane>().FirstOrDefault(p => !p.Shown)) != null)
            {
                pane.Shown = true;
                TabPage first = pane.Controls.OfType<TabPage>().FirstOrDefault(page => page.Visible);
                if (first != null) result += Guard(() => Click(first.ID));
            }
            return result;
        }

        /// <summary>A click on a tab page, a label with an event, or a grid link (its column's ID, "_" and the row's key).</summary>
        private Result Click(string id)
        {
            m_applet.VContext.SourceID = id;
            Control control = InfoViewerApplet.Find(m_applet.Page, id);
            TabPage tabPage = control as TabPage;
            if (tabPage != null)
            {
                Result result = m_applet.InitialLoad(tabPage.UniqueID);
                return result.IsSuccess ? result + Fire(tabPage.FillEvent, id) : result;
            }
            Label label = control as Label;
            if (label != null && !string.IsNullOrEmpty(label.InfoViewer)) return Fire(label.InfoViewer);
            int split = id.LastIndexOf('_');
            GridColumn column = split < 0 || m_applet.Page == null ? null : InfoViewerApplet.All(m_applet.Page).OfType<GridColumn>()
                .FirstOrDefault(c => c.ID == id.Substring(0, split) && !string.IsNullOrEmpty(c.Zoom));
            if (column != null) return Fire(column.Zoom, id.Substring(split + 1));
            return new Result(this, WebAppletStatus.ItemNotFound, ResultSeverity.Error, "Nothing to click with the ID " + id + ".");
        }

        /// <summary>Calls the applet's public method of that name, with the keys when it takes them.</summary>
        private Result Fire(string method, params object[] keys)
        {
            MethodInfo handler = m_applet.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance);
            if (handler == null) return new Result(this, WebAppletStatus.ItemNotFound, ResultSeverity.Error, "The applet has no method " + method + ".");
            try { return (Result)handler.Invoke(m_applet, handler.GetParameters().Length == 0 ? new object[0] : handler.GetParameters()[0].ParameterType == typeof(object[]) ? new object[] { keys } : keys); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }

        /// <summary>Calls what answers the open box or closes the open child applet, once.</summary>
        private Result Call(ref EventDelegate callback, params object[] values)
        {
            EventDelegate call = callback;
            callback = null;
            return call == null ? new Result(this, WebAppletStatus.ItemNotFound, ResultSeverity.Error, "Nothing is open to answer or close.") : call(values);
        }

        /// <summary>An exception of the applet ends the call with its message, as the framework reports it.</summary>
        private Result Guard(Func<Result> action)
        {
            try { return action(); }
            catch (Exception ex)
            {
                Exception inner = ex is HttpUnhandledException && ex.InnerException != null ? ex.InnerException : ex;
                return new Result(this, WebAppletStatus.ExceptionError, ResultSeverity.Critical, inner.GetType().Name + ": " + inner.Message
                    + " at " + (inner.StackTrace ?? "").Split('\n').FirstOrDefault());
            }
        }

        private static void NewContext()
        {
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("ManageLineItemInfoviewer.aspx", "", new StringWriter()));
        }

        private string Render(Result result)
        {
            StringWriter text = new StringWriter();
            if (m_applet.Page != null)
            {
                NewContext();
                using (HtmlTextWriter writer = new HtmlTextWriter(text)) m_applet.Page.RenderControl(writer);
            }
            text.WriteLine("== the applet asked the host ==");
            foreach (string call in m_applet.Calls) text.WriteLine(call);
            text.WriteLine("== result: " + result);
            return text.ToString();
        }
    }
}
