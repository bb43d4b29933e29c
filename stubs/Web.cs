// Stand-in for the host application's web framework (Welririx.UI.Web): the applet base class with
// its state, components, views and calls to the host, the pop-up page and its commands.
// It is not the product's code; it holds only what the Line Item info viewer calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using Welririx.Core;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web.Events
{
    public delegate Result EventDelegate(params object[] args);
}

namespace Welririx.UI.Web
{
    public static class WebAppletStatus
    {
        public const long ItemNotFound = 1001;
        public const long ErrorNullComponent = 1002;
        public const long ExceptionError = 1003;
    }

    public enum ChildUIResult { None = 0, OK = 1, Cancel = 2 }

    /// <summary>The control that raised the event being handled.</summary>
    public class ViewContext
    {
        public string SourceID { get; internal set; }
    }

    /// <summary>The business objects an applet works with, by name.</summary>
    public class ComponentList
    {
        private readonly Dictionary<string, object> m_components = new Dictionary<string, object>();

        public void Add(object component, string id) { m_components[id] = component; }

        public object GetByID(string id)
        {
            object component;
            return m_components.TryGetValue(id, out component) ? component : null;
        }
    }

    /// <summary>The page an applet shows its view in; commands to the browser are kept with the applet's calls.</summary>
    public class AppletPage : Page
    {
        internal InfoViewerApplet Applet { get; set; }

        public Result AddCommand(object command)
        {
            Applet.Calls.Add(command.ToString());
            return Result.Success;
        }
    }

    public class CmdShowTab
    {
        private readonly string m_text;

        public CmdShowTab(string tabPaneId, string tabPageId, bool show)
        {
            m_text = "CmdShowTab " + tabPaneId + " " + tabPageId + " show=" + show;
        }

        public override string ToString() { return m_text; }
    }

    public class CmdSetValidationMsg
    {
        private readonly string m_text;

        public CmdSetValidationMsg(string controlId, string message) { m_text = "CmdSetValidationMsg " + controlId + ": " + message; }

        public override string ToString() { return m_text; }
    }

    public class CmdShowMessageBox
    {
        public enum MessageBoxType { Information, YesNo }

        public enum MessageBoxButton { OK, No }
    }

    /// <summary>
    /// Base of an info viewer applet. The host keeps one applet and its page for the life of the
    /// viewer: it calls the applet's handlers, answers its boxes and closes its child applets.
    /// </summary>
    public abstract class InfoViewerApplet
    {
        private readonly Dictionary<string, object> m_state = new Dictionary<string, object>();
        private readonly ComponentList m_compList = new ComponentList();
        private readonly ViewContext m_viewContext = new ViewContext();

        /// <summary>What the applet asked of the host since the host last read it.</summary>
        internal readonly List<string> Calls = new List<string>();

        /// <summary>The window the applet asked to open, until the host opens it.</summary>
        internal string WindowUrl;

        /// <summary>What answers the open message or question box, and what the open child applet calls when it closes.</summary>
        internal EventDelegate Answer, ChildClose;

        protected InfoViewerApplet() { }

        protected abstract string PageUrl { get; }

        /// <summary>The folder of the applet's pages: the web root.</summary>
        protected string PagePath { get { return "~"; } }

        protected internal ComponentList CompList { get { return m_compList; } }

        public UserContext CurrentUser { get; internal set; }

        protected internal ViewContext VContext { get { return m_viewContext; } }

        protected internal AppletPage Page { get; internal set; }

        /// <summary>True while the page is in its own request, before it renders.</summary>
        protected internal bool InViewPage { get; internal set; }

        protected bool PerformToWindow { get; set; }

        protected virtual void CleanUpStateSettings() { }

        protected virtual Result SetDefaultValues() { return Result.Success; }

        protected internal virtual Result InitialLoad() { return Result.Success; }

        protected internal virtual Result InitialLoad(string id) { return Result.Success; }

        public virtual Result InfoNextButtonClicked(object key, bool windowClosed) { return Result.Success; }

        public virtual Result InfoPreviousButtonClicked(object key, bool windowClosed) { return Result.Success; }

        /// <summary>Starts a viewer session: the last session's state is cleared and the defaults set.</summary>
        protected Result InitInfoViewer(object key, string name)
        {
            CleanUpStateSettings();
            return SetDefaultValues();
        }

        protected void ClearStateValue(string key) { m_state.Remove(key); }

        protected void SaveStateValue(string key, object value) { m_state[key] = value; }

        protected object GetStateValue(string key)
        {
            object value;
            return m_state.TryGetValue(key, out value) ? value : null;
        }

        protected object NewComponent(string moniker, UserContext user) { return ServerApplication.NewComponent(moniker, user); }

        protected Result OpenWindow(string url, int width, int height)
        {
            Calls.Add("OpenWindow " + url + " " + width + "x" + height);
            WindowUrl = url;
            return Result.Success;
        }

        protected Result CallChildApplet(string moniker, EventDelegate onClose, params object[] args)
        {
            Calls.Add("CallChildApplet " + moniker + "(" + string.Join(", ", args.Select(Describe)) + ")" + (onClose == null ? "" : " closes to " + onClose.Method.Name));
            ChildClose = onClose;
            return Result.Success;
        }

        protected Result OpenQuestionBox(string messageId, EventDelegate onAnswer)
        {
            Calls.Add("QuestionBox: " + LoadLocalString(messageId) + " answers to " + onAnswer.Method.Name);
            Answer = onAnswer;
            return Result.Success;
        }

        protected Result OpenMessageBox(string message, CmdShowMessageBox.MessageBoxType type)
        {
            return OpenMessageBox(message, type, null, CmdShowMessageBox.MessageBoxButton.OK);
        }

        protected Result OpenMessageBox(string message, CmdShowMessageBox.MessageBoxType type, EventDelegate onClose, CmdShowMessageBox.MessageBoxButton defaultButton)
        {
            Calls.Add("MessageBox " + type + ": " + message + (onClose == null ? "" : " answers to " + onClose.Method.Name));
            Answer = onClose;
            return Result.Success;
        }

        protected Result FillTab(string sourceId, string tabId, string page) { return LoadInto(tabId, page); }

        protected Result SwapView(string containerId, string page) { return LoadInto(containerId, page); }

        /// <summary>Loads the user control into the named tab page or container, in place of what it held.</summary>
        private Result LoadInto(string id, string path)
        {
            Control target = FindControl(id);
            if (target == null)
                return new Result(this, WebAppletStatus.ItemNotFound, ResultSeverity.Error, "No control " + id + " to load " + path + " into.");
            target.Controls.Clear();
            target.Controls.Add(Page.LoadControl(path));
            return Result.Success;
        }

        protected string GetDecoratedName(string id) { return id; }

        protected Control FindControl(string id) { return Find(Page, id); }

        protected T FindControl<T>(string id) where T : Control { return FindControl(id) as T; }

        internal static Control Find(Control root, string id)
        {
            if (root == null) return null;
            if (root.ID == id) return root;
            foreach (Control child in root.Controls)
            {
                Control found = Find(child, id);
                if (found != null) return found;
            }
            return null;
        }

        internal static IEnumerable<Control> All(Control root)
        {
            yield return root;
            foreach (Control child in root.Controls)
                foreach (Control control in All(child)) yield return control;
        }

        /// <summary>Sets the value of the control of that ID, else of the first whose ID contains it.</summary>
        protected void SetControlValueContaining(string id, string value)
        {
            Control control = FindControl(id) ?? (Page == null ? null : All(Page).FirstOrDefault(c => c.ID != null && c.ID.Contains(id)));
            if (control is Controls.EditBox) ((Controls.EditBox)control).Text = value;
            else if (control is Controls.Label) ((Controls.Label)control).Text = value;
        }

        /// <summary>The applet's message of that id, its {0}, {1}, ... filled from the arguments.</summary>
        protected string LoadLocalString(string id, params string[] args)
        {
            string text = id;
            ServerApplication.Strings.LoadLocalString(ref text, this, id);
            return string.Format(text, args);
        }

        internal static string Describe(object value)
        {
            if (value == null) return "null";
            System.Reflection.PropertyInfo key = value.GetType().GetProperty("LineItemKey");
            return key != null ? value.GetType().Name + " " + key.GetValue(value, null) : Convert.ToString(value, CultureInfo.CurrentCulture);
        }
    }
}
