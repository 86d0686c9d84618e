<%@ Page Language="C#" %>
<%@ Register TagPrefix="mv" Namespace="MelneVex.Web.Controls" Assembly="MelneVex.Web.Controls" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.IsPostBack)
        {
            this.Colors.AddGroup("Warm colors", "warm");
            this.Colors.AddItem("Red", "r");
            this.Colors.AddItem("Orange", "o");
            this.Colors.AddGroup("Cool colors", "cool");
            this.Colors.AddItem("Green", "g");
            this.Colors.AddItem("Blue", "b");

            this.Shapes.AddGroup("Round");
            this.Shapes.AddItem("Circle", "circle");
            this.Shapes.AddItem("Oval", "oval");
            this.Shapes.AddGroup("Angular");
            this.Shapes.AddItem("Square", "square");
            this.Shapes.AddItem("Triangle", "triangle");
        }
    }

    protected void Show_Click(object sender, EventArgs e)
    {
        this.Result.Text = Describe("Drop-down", this.Colors.SelectedValue, this.Colors.SelectedGroup, this.Colors.SelectedOptListItem)
            + "<br />" + Describe("List box", this.Shapes.SelectedValue, this.Shapes.SelectedGroup, this.Shapes.SelectedOptListItem);
    }

    private static string Describe(string name, string value, string group, OptListItem item)
    {
        string chosen = (item == null) ? "none" : string.Format("Text \"{0}\", Value \"{1}\", GroupValue \"{2}\"", item.Text, item.Value, item.GroupValue);
        return HttpUtility.HtmlEncode(string.Format("{0}: SelectedValue \"{1}\", SelectedGroup \"{2}\", SelectedOptListItem {3}", name, value, group, chosen));
    }
</script>
<!DOCTYPE html>
<html>
<head>
    <title>OptGroupDropDownList and OptGroupListBox</title>
</head>
<body>
    <form runat="server">
        <p>Choose a color, and one or more shapes (Ctrl+click), then press the button.</p>
        <mv:OptGroupDropDownList ID="Colors" runat="server" />
        <mv:OptGroupListBox ID="Shapes" runat="server" SelectionMode="Multiple" Rows="8" />
        <asp:Button ID="Show" runat="server" Text="Show the choice" OnClick="Show_Click" />
        <p><asp:Label ID="Result" runat="server" /></p>
    </form>
</body>
</html>
