// Stand-in for the host application's web controls (Welririx.UI.Web.Controls): System.Web.UI
// controls that render plain HTML with their IDs, labels and values, and DynamicGUI, which builds
// them in code. A control the user can click renders the applet method it fires as its "event".
// It is not the product's code.
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.UI.Web.Controls
{
    /// <summary>Writing of the controls' HTML.</summary>
    internal static class Html
    {
        public static string Attr(string name, string value)
        {
            return string.IsNullOrEmpty(value) ? "" : " " + name + "=\"" + HttpUtility.HtmlAttributeEncode(value) + "\"";
        }

        /// <summary>The value at the path of a row: a column of a table row, else a property path of an object.</summary>
        public static string Eval(object row, string path)
        {
            object value = row;
            DataRowView view = row as DataRowView;
            if (view != null)
                value = view.Row.Table.Columns.Contains(path) ? view[path] : null;
            else
                foreach (string part in (path ?? "").Split('.'))
                    value = value == null || value.GetType().GetProperty(part) == null ? null : value.GetType().GetProperty(part).GetValue(value, null);
            return value is DateTime ? ((DateTime)value).ToShortDateString() : Converter.CastToString(value);
        }

        /// <summary>The component of the applet whose page the control is on.</summary>
        public static object Component(Control control, string id)
        {
            AppletPage page = control.Page as AppletPage;
            return page == null || string.IsNullOrEmpty(id) ? null : page.Applet.CompList.GetByID(id);
        }

        /// <summary>A value shown in a format: Currency and the numeric formats with their decimal places.</summary>
        public static string Format(string text, EditBox.TextFormats format, short decimalPlaces)
        {
            decimal number;
            if (format == EditBox.TextFormats.None || format == EditBox.TextFormats.Date
                || !decimal.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out number))
                return text;
            return number.ToString((format == EditBox.TextFormats.Currency ? "C" : "N") + decimalPlaces, CultureInfo.CurrentCulture);
        }
    }

    [ParseChildren(false)]
    public class GroupArea : WebControl
    {
        public enum AutoLayoutStyle { None, Button }

        public GroupArea() { PositionedControls = new PositionedControlCollection(this); }

        public bool FollowsRightEdge { get; set; }
        public bool FollowsBottomEdge { get; set; }
        public bool Expands { get; set; }
        public AutoLayoutStyle LayoutStyle { get; set; }
        public string IconUrl { get; set; }
        public string Title { get; set; }
        public PositionedControlCollection PositionedControls { get; private set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.WriteLine("<fieldset" + Html.Attr("id", ID) + ">" + (string.IsNullOrEmpty(Title) ? "" : "<legend>" + HttpUtility.HtmlEncode(Title) + "</legend>"));
            RenderChildren(writer);
            writer.WriteLine("</fieldset>");
        }
    }

    /// <summary>Controls of a group area placed at a column and row.</summary>
    public class PositionedControlCollection
    {
        private readonly Control m_owner;

        internal PositionedControlCollection(Control owner) { m_owner = owner; }

        public void AddAtPosition(Control control, int column, int row)
        {
            WebControl webControl = control as WebControl;
            if (webControl != null) webControl.Attributes["data-cell"] = row + "," + column;
            m_owner.Controls.Add(control);
        }
    }

    public class Label : WebControl
    {
        public string Text { get; set; }
        public bool SetInnerHtml { get; set; }
        /// <summary>The applet method a click on the label fires; empty for a plain label.</summary>
        public string InfoViewer { get; set; }
        public EditBox.TextFormats FormatType { get; set; }
        public short DecimalPlaces { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            string text = Html.Format(Text ?? "", FormatType, DecimalPlaces);
            string tag = string.IsNullOrEmpty(InfoViewer) ? "span" : "a";
            writer.WriteLine("<" + tag + Html.Attr("id", ID) + Html.Attr("event", InfoViewer) + Html.Attr("title", ToolTip) + Html.Attr("data-cell", Attributes["data-cell"]) + ">"
                + (SetInnerHtml ? text : HttpUtility.HtmlEncode(text)) + "</" + tag + ">");
        }
    }

    public class EditBox : WebControl
    {
        public enum TextFormats { None, Date, Currency, Number, NumberInput2, Decimal, HENumericDisplay }

        public Unit LabelOffset { get; set; }
        public string LabelText { get; set; }
        public string LabelTip { get; set; }
        public TextFormats FormatType { get; set; }
        public short DecimalPlaces { get; set; }
        public string Text { get; set; }
        /// <summary>The component of the applet whose DataField the box shows, in place of Text.</summary>
        public string Component { get; set; }
        public string DataField { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            string text = string.IsNullOrEmpty(Component) ? Text : Html.Eval(Html.Component(this, Component), DataField);
            writer.WriteLine((string.IsNullOrEmpty(LabelText) ? "" : "<label" + Html.Attr("for", ID) + ">" + HttpUtility.HtmlEncode(LabelText.Trim()) + "</label> ")
                + "<input" + Html.Attr("id", ID) + Html.Attr("value", Html.Format(text ?? "", FormatType, DecimalPlaces))
                + Html.Attr("title", LabelTip) + Html.Attr("data-cell", Attributes["data-cell"]) + (Enabled ? "" : " disabled") + "/>");
        }
    }

    /// <summary>A grid of rows: the table given to it, or else the component of the applet named by Component.</summary>
    [ParseChildren(false)]
    public class Grid : WebControl
    {
        private IEnumerable m_rows;

        public string Title { get; set; }
        public string Component { get; set; }
        public GridColumnCollection Columns { get { return new GridColumnCollection(this); } }

        public Result AddData(DataTable data)
        {
            m_rows = data.DefaultView;
            return Result.Success;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            GridColumn[] columns = Controls.OfType<GridColumn>().Where(column => column.Visible).ToArray();
            IEnumerable rows = m_rows ?? Html.Component(this, Component) as IEnumerable;
            writer.WriteLine("<table" + Html.Attr("id", ID) + Html.Attr("title", Title) + ">");
            writer.WriteLine("<tr>" + string.Concat(columns.Select(column => "<th" + Html.Attr("title", column.ToolTip) + ">" + column.ID + "</th>")) + "</tr>");
            foreach (object row in rows ?? new object[0])
                writer.WriteLine("<tr>" + string.Concat(columns.Select(column => "<td>" + column.Cell(row) + "</td>")) + "</tr>");
            writer.WriteLine("</table>");
        }
    }

    /// <summary>A column of a grid, showing DataField (its ID by default); with Zoom, its cells fire that applet method
    /// with the row's ZoomRule value as key.</summary>
    public class GridColumn : WebControl
    {
        public string Zoom { get; set; }
        public string ZoomRule { get; set; }
        public string DataField { get; set; }

        internal string Cell(object row)
        {
            string text = HttpUtility.HtmlEncode(Html.Eval(row, DataField ?? ID));
            return string.IsNullOrEmpty(Zoom) || string.IsNullOrEmpty(ZoomRule) ? text
                : "<a" + Html.Attr("id", ID + "_" + Html.Eval(row, ZoomRule)) + Html.Attr("event", Zoom) + ">" + text + "</a>";
        }
    }

    public class GridColumnCollection
    {
        private readonly Grid m_grid;

        internal GridColumnCollection(Grid grid) { m_grid = grid; }

        public GridColumn this[string columnId] { get { return m_grid.Controls.OfType<GridColumn>().FirstOrDefault(column => column.ID == columnId); } }
    }

    [ParseChildren(false)]
    public class TabPane : WebControl
    {
        /// <summary>Set once the host has shown the pane's first tab page.</summary>
        internal bool Shown { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.WriteLine("<div" + Html.Attr("id", ID) + " class=\"tabpane\">");
            RenderChildren(writer);
            writer.WriteLine("</div>");
        }
    }

    /// <summary>A tab page; a click on it fires FillEvent with the page's ID as key.</summary>
    [ParseChildren(false)]
    public class TabPage : WebControl
    {
        public string FillEvent { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.WriteLine("<div" + Html.Attr("id", ID) + Html.Attr("event", FillEvent) + " class=\"tabpage\">");
            RenderChildren(writer);
            writer.WriteLine("</div>");
        }
    }

    [ParseChildren(false)]
    public class UserControlContainer : WebControl
    {
        public bool ResizesToContent { get; set; }
        public bool FollowsRightEdge { get; set; }
        public bool FollowsBottomEdge { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.WriteLine("<div" + Html.Attr("id", ID) + ">");
            RenderChildren(writer);
            writer.WriteLine("</div>");
        }
    }

    /// <summary>A line of text whose {0}, {1}, ... are its child controls, in order.</summary>
    internal class TextTemplate : WebControl
    {
        public string Format { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            object[] parts = Controls.Cast<Control>().Select(child =>
            {
                StringWriter text = new StringWriter();
                using (HtmlTextWriter childWriter = new HtmlTextWriter(text)) child.RenderControl(childWriter);
                return (object)text.ToString().TrimEnd();
            }).Concat(Enumerable.Repeat((object)"", 10)).ToArray();
            writer.WriteLine("<div" + Html.Attr("id", ID) + ">" + string.Format(Format, parts) + "</div>");
        }
    }

    public class GroupButton
    {
        public enum Action { }
    }

    /// <summary>Builds controls in code under a current parent control.</summary>
    public class DynamicGUI
    {
        public enum ControlAlignment { Left, Right, SAME_LINE_RIGHT_JUSTIFIED }

        public enum ControlIndentation { Child, INDENT_ONE }

        private readonly GroupArea m_root;
        private Control m_parent;

        public DynamicGUI(GroupArea parentArea)
        {
            m_root = parentArea;
            m_parent = parentArea;
        }

        /// <summary>The control of that ID under the root area, else on its page, becomes the parent.</summary>
        public void SetParent(string controlId)
        {
            m_parent = InfoViewerApplet.Find(m_root, controlId) ?? InfoViewerApplet.Find(m_root == null ? null : m_root.Page, controlId);
        }

        public void SetToDefaultParent() { m_parent = m_root; }

        public Result AddGroupArea(GroupArea area) { return Add(area); }

        public Result AddTextTemplate(string id, string format, int width, bool showBullet)
        {
            return Add(new TextTemplate { ID = id, Format = format, Width = width });
        }

        public Result AddTextTemplate(string id, string format, int width, bool showBullet, string bulletImage)
        {
            return AddTextTemplate(id, format, width, showBullet);
        }

        public Result AddLabel(string id, string text) { return AddLabel(id, text, "", true); }

        public Result AddLabel(string id, string text, string onClickHandler, bool sameLine)
        {
            return AddLabel(id, text, onClickHandler, sameLine, ControlAlignment.Left, false, 0, "");
        }

        public Result AddLabel(string id, string text, string onClickHandler, bool sameLine, ControlAlignment alignment)
        {
            return AddLabel(id, text, onClickHandler, sameLine, alignment, false, 0, "");
        }

        public Result AddLabel(string id, string text, string onClickHandler, bool sameLine, ControlAlignment alignment, bool wrap)
        {
            return AddLabel(id, text, onClickHandler, sameLine, alignment, wrap, 0, "");
        }

        public Result AddLabel(string id, string text, string onClickHandler, bool sameLine, ControlAlignment alignment, bool wrap, int width, string toolTip)
        {
            return Add(new Label { ID = id, Text = text, SetInnerHtml = true, InfoViewer = onClickHandler, Width = width, ToolTip = toolTip });
        }

        public Result AddLabel(string id, string text, bool isLink, string toolTip, string onClickHandler, bool sameLine, int width, int column, int row)
        {
            return AddLabel(id, text, isLink ? onClickHandler : "", sameLine, ControlAlignment.Left, false, width, toolTip);
        }

        public Result AddEditBox(EditBox editBox) { return Add(editBox); }

        public Result AddEditBox(string id, bool enabled, int labelOffset, string labelText, string text, int width, string toolTip)
        {
            return Add(new EditBox { ID = id, Enabled = enabled, LabelOffset = Unit.Pixel(labelOffset), LabelText = labelText, Text = text, Width = width, LabelTip = toolTip });
        }

        public Result AddUserContrlContainer(UserControlContainer container) { return Add(container); }

        public void AddTextTemplateAndLabel(string templateId, string labelId, string text, int width, ControlIndentation indentation)
        {
            TextTemplate template = new TextTemplate { ID = templateId, Format = "{0}", Width = width };
            template.Controls.Add(new Label { ID = labelId, Text = text, Width = width });
            Add(template);
        }

        private Result Add(Control control)
        {
            if (m_parent == null)
                return new Result(this, WebAppletStatus.ItemNotFound, ResultSeverity.Error, "No parent control to add " + control.ID + " to.");
            m_parent.Controls.Add(control);
            return Result.Success;
        }
    }
}
