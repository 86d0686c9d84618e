/*
 * Exercises the grouped drop-down and list box through their public members, checking what they
 * draw and what their selection members report. Each item carries a combined value of the form
 * value#group. The tests build lists with AddGroup and AddItem, look items up by that combined
 * value, select them, and then read back either the split parts or the rendered HTML. The Stateful
 * subclasses expose the protected view state calls, so a saved state can be loaded into a fresh
 * control and the two renderings compared. Shared helpers fill the same two groups into either
 * control and render it to a string.
 */
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Xunit;

namespace MelneVex.Web.Controls.Tests
{
    /// <summary>
    /// Tests of the jobs of OptGroupDropDownList, OptGroupListBox and OptListItem, and the branches they rest on
    /// </summary>
    public class OptGroupControlsTests
    {
        /// <summary>
        /// A drop-down whose view state members a test can call, as the page would
        /// </summary>
        private class StatefulDropDownList : OptGroupDropDownList
        {
            /// <summary>
            /// Hands back what the control's protected SaveViewState builds. The tests call
            /// TrackState before filling the list so that the additions are recorded as changes to
            /// save.
            /// </summary>
            public object SaveState()
            {
                return this.SaveViewState();
            }

            public void LoadState(object savedState)
            {
                this.LoadViewState(savedState);
            }

            public void TrackState()
            {
                this.TrackViewState();
            }
        }

        /// <summary>
        /// A list box whose view state members a test can call, as the page would
        /// </summary>
        private class StatefulListBox : OptGroupListBox
        {
            public object SaveState()
            {
                return this.SaveViewState();
            }

            public void LoadState(object savedState)
            {
                this.LoadViewState(savedState);
            }

            public void TrackState()
            {
                this.TrackViewState();
            }
        }

        /// <summary>
        /// Renders through an HtmlTextWriter into memory, so the result carries the writer's own
        /// line breaks and tabs, which one test strips before comparing.
        /// </summary>
        private static string Render(Control control)
        {
            StringWriter text = new StringWriter();
            control.RenderControl(new HtmlTextWriter(text));
            return text.ToString();
        }

        /// <summary>
        /// Builds Red r#c and Green g#c under Colors, whose group value is c. It then builds Square
        /// sq#Shapes under Shapes, whose group value falls back to its label because none is
        /// passed. Tests expect the same combined values from both overloads.
        /// </summary>
        private static void FillColorsAndShapes(OptGroupDropDownList list)
        {
            list.AddGroup("Colors", "c");
            list.AddItem("Red", "r");
            list.AddItem("Green", "g");
            list.AddGroup("Shapes");
            list.AddItem("Square", "sq");
        }

        private static void FillColorsAndShapes(OptGroupListBox list)
        {
            list.AddGroup("Colors", "c");
            list.AddItem("Red", "r");
            list.AddItem("Green", "g");
            list.AddGroup("Shapes");
            list.AddItem("Square", "sq");
        }

        /// <summary>
        /// Returns the combined value#group strings of all selected items, in list order.
        /// </summary>
        private static string[] SelectedValues(ListControl list)
        {
            return list.Items.Cast<ListItem>().Where(item => item.Selected).Select(item => item.Value).ToArray();
        }

        [Fact]
        public void DropDownDrawsOneOptgroupPerGroupWithTheChosenOptionSelected()
        {
            OptGroupDropDownList list = new OptGroupDropDownList();
            FillColorsAndShapes(list);
            // A label with an ampersand and quotes checks that the label attribute is HTML-encoded
            // in the output.
            list.AddGroup("Tom & \"Jerry\"", "tj");
            list.AddItem("Cat", "cat");
            // Selection is set on the underlying ListItem, found by its combined value, so the
            // lookup must include the group part.
            list.Items.FindByValue("g#c").Selected = true;

            // Strips carriage returns, tabs and newlines so the exact markup can be compared
            // regardless of the writer's indentation.
            string html = Render(list).Replace("\r", "").Replace("\t", "").Replace("\n", "");

            Assert.Equal("<select><optgroup label=\"Colors\"><option value=\"r#c\">Red</option>"
                + "<option selected=\"selected\" value=\"g#c\">Green</option></optgroup>"
                + "<optgroup label=\"Shapes\"><option value=\"sq#Shapes\">Square</option></optgroup>"
                + "<optgroup label=\"Tom &amp; &quot;Jerry&quot;\"><option value=\"cat#tj\">Cat</option></optgroup></select>", html);
        }

        [Fact]
        public void MultipleListBoxDrawsSeveralChosenOptionsInTheirGroups()
        {
            OptGroupListBox list = new OptGroupListBox();
            list.SelectionMode = ListSelectionMode.Multiple;
            FillColorsAndShapes(list);
            list.Items.FindByValue("r#c").Selected = true;
            list.Items.FindByValue("sq#Shapes").Selected = true;
            // This group is added after the selections and holds no item, yet its encoded label is
            // still expected in the output.
            list.AddGroup("Tom & \"Jerry\"", "tj");

            string html = Render(list);

            Assert.Contains("<optgroup label=\"Colors\">", html);
            Assert.Contains("<option selected=\"selected\" value=\"r#c\">Red</option>", html);
            Assert.Contains("<option value=\"g#c\">Green</option>", html);
            // Checks that one optgroup closes directly before the next opens, with nothing between
            // them.
            Assert.Contains("</optgroup><optgroup label=\"Shapes\">", html);
            Assert.Contains("<option selected=\"selected\" value=\"sq#Shapes\">Square</option>", html);
            Assert.Contains("<optgroup label=\"Tom &amp; &quot;Jerry&quot;\">", html);
        }

        [Fact]
        public void SelectedMembersSplitTheChosenValueInBothControls()
        {
            OptGroupDropDownList dropDown = new OptGroupDropDownList();
            FillColorsAndShapes(dropDown);
            dropDown.Items.FindByValue("g#c").Selected = true;
            OptGroupListBox listBox = new OptGroupListBox();
            FillColorsAndShapes(listBox);
            listBox.Items.FindByValue("sq#Shapes").Selected = true;

            Assert.Equal("g", dropDown.SelectedValue);
            Assert.Equal("c", dropDown.SelectedGroup);
            Assert.Equal(new[] { "Green", "g", "c" }, new[] { dropDown.SelectedOptListItem.Text, dropDown.SelectedOptListItem.Value, dropDown.SelectedOptListItem.GroupValue });
            Assert.Equal("sq", listBox.SelectedValue);
            Assert.Equal("Shapes", listBox.SelectedGroup);
            Assert.Equal(new[] { "Square", "sq", "Shapes" }, new[] { listBox.SelectedOptListItem.Text, listBox.SelectedOptListItem.Value, listBox.SelectedOptListItem.GroupValue });
        }

        [Fact]
        public void SettingSelectedValueMarksEveryGroupsMatchAndDropsTheEarlierChoice()
        {
            OptGroupListBox list = new OptGroupListBox();
            list.SelectionMode = ListSelectionMode.Multiple;
            FillColorsAndShapes(list);
            // AddItem places this item in the current group, Shapes, so the value g now appears in
            // two groups: g#c and g#Shapes.
            list.AddItem("Green square", "g");
            list.Items.FindByValue("r#c").Selected = true;

            // Assigning the bare value selects every item whose value part is g, whatever its
            // group, and clears r#c.
            list.SelectedValue = "g";

            Assert.Equal(new[] { "g#c", "g#Shapes" }, SelectedValues(list));
        }

        [Fact]
        public void DropDownSelectedValueSetAfterAChoiceLeavesOneSelectedItem()
        {
            OptGroupDropDownList list = new OptGroupDropDownList();
            list.AddGroup("Colors", "c");
            list.AddItem("Green", "g");
            list.AddItem("Blue", "b");
            // Starting with g#c selected checks that the later assignment deselects it. Otherwise
            // two items would stay selected, which makes the drop-down throw when drawn.
            list.Items.FindByValue("g#c").Selected = true;

            list.SelectedValue = "b";

            Assert.Equal(new[] { "b#c" }, SelectedValues(list));
            Assert.Contains("<option selected=\"selected\" value=\"b#c\">Blue</option>", Render(list));
        }

        [Fact]
        public void GroupsComeBackFromSavedViewStateInBothControls()
        {
            StatefulDropDownList dropDown = new StatefulDropDownList();
            // Tracking starts before the items and groups are added, so they count as changes and
            // go into the saved state.
            dropDown.TrackState();
            FillColorsAndShapes(dropDown);
            StatefulListBox listBox = new StatefulListBox();
            listBox.TrackState();
            FillColorsAndShapes(listBox);

            StatefulDropDownList loadedDropDown = new StatefulDropDownList();
            // The fresh control is never filled, so everything it draws, groups included, must
            // come from the loaded state.
            loadedDropDown.LoadState(dropDown.SaveState());
            StatefulListBox loadedListBox = new StatefulListBox();
            loadedListBox.LoadState(listBox.SaveState());

            Assert.Equal(Render(dropDown), Render(loadedDropDown));
            Assert.Contains("<optgroup label=\"Shapes\">", Render(loadedDropDown));
            Assert.Equal(Render(listBox), Render(loadedListBox));
            Assert.Contains("<optgroup label=\"Shapes\">", Render(loadedListBox));
        }

        [Fact]
        public void ListWithoutGroupsComesBackWholeFromItsBaseState()
        {
            StatefulDropDownList list = new StatefulDropDownList();
            list.TrackState();
            // Items added before any AddGroup call get an empty group part, giving r# and g#.
            list.AddItem("Red", "r");
            list.AddItem("Green", "g");

            StatefulDropDownList loaded = new StatefulDropDownList();
            loaded.LoadState(list.SaveState());

            // With no group recorded, the restored items still carry their combined values, and
            // nothing is drawn as an optgroup.
            Assert.Equal(new[] { "r#", "g#" }, loaded.Items.Cast<ListItem>().Select(item => item.Value).ToArray());
            Assert.DoesNotContain("optgroup", Render(loaded));
        }

        [Fact]
        public void ParseSplitsValueAndGroupAndKeepsAValueWithoutSeparatorWhole()
        {
            OptListItem grouped = OptListItem.Parse(new ListItem("Red", "r#c"));
            // A value with no # separator is kept whole as the value, with an empty group.
            OptListItem plain = OptListItem.Parse(new ListItem("Plain", "p"));

            Assert.Equal(new[] { "Red", "r", "c" }, new[] { grouped.Text, grouped.Value, grouped.GroupValue });
            Assert.Equal(new[] { "Plain", "p", "" }, new[] { plain.Text, plain.Value, plain.GroupValue });
        }

        [Fact]
        public void EmptyValueOrGroupPartsReadAsEmptyStrings()
        {
            OptGroupDropDownList dropDown = new OptGroupDropDownList();
            // Added before any group, this empty value becomes the combined value #, whose two
            // parts are both empty.
            dropDown.AddItem("-- none --", "");
            FillColorsAndShapes(dropDown);
            // The lookup key is the bare separator, because both the value part and the group part
            // are empty.
            dropDown.Items.FindByValue("#").Selected = true;
            OptGroupListBox listBox = new OptGroupListBox();
            listBox.AddItem("Loose", "l");
            FillColorsAndShapes(listBox);
            listBox.Items.FindByValue("l#").Selected = true;

            Assert.Equal(new[] { "", "" }, new[] { dropDown.SelectedValue, dropDown.SelectedGroup });
            Assert.Equal(new[] { "", "" }, new[] { dropDown.SelectedOptListItem.Value, dropDown.SelectedOptListItem.GroupValue });
            Assert.Equal(new[] { "l", "" }, new[] { listBox.SelectedValue, listBox.SelectedGroup });
            Assert.Equal(new[] { "l", "" }, new[] { listBox.SelectedOptListItem.Value, listBox.SelectedOptListItem.GroupValue });
            // With nothing after the separator, the group part is the empty string, not null.
            Assert.Equal("", OptListItem.Parse(new ListItem("-- none --", "#")).GroupValue);
            // Setting the value g after the empty item was chosen moves the selection to g#c in
            // the Colors group.
            dropDown.SelectedValue = "g";
            Assert.True(dropDown.Items.FindByValue("g#c").Selected);
        }

        [Fact]
        public void DisabledItemIsNotDrawn()
        {
            OptGroupDropDownList list = new OptGroupDropDownList();
            FillColorsAndShapes(list);
            // A disabled item is left out of the rendered markup entirely, so even its text must
            // not appear.
            list.Items.FindByValue("g#c").Enabled = false;

            Assert.DoesNotContain("Green", Render(list));
        }

        [Fact]
        public void SecondSelectedItemIsRefusedUnlessTheListBoxIsMultiple()
        {
            OptGroupDropDownList dropDown = new OptGroupDropDownList();
            FillColorsAndShapes(dropDown);
            OptGroupListBox listBox = new OptGroupListBox();
            FillColorsAndShapes(listBox);
            // The same two selections go into both controls. The list box keeps its default single
            // selection mode, so two selected items are invalid for either control.
            foreach (ListControl list in new ListControl[] { dropDown, listBox })
            {
                list.Items.FindByValue("r#c").Selected = true;
                list.Items.FindByValue("sq#Shapes").Selected = true;
            }

            // The error is expected when drawing, not earlier when the second item was marked
            // selected.
            Assert.Throws<HttpException>(() => Render(dropDown));
            Assert.Throws<HttpException>(() => Render(listBox));
        }

        [Fact]
        public void ListBoxWithNothingSelectedGivesEmptyStringsAndNoItem()
        {
            OptGroupListBox list = new OptGroupListBox();
            FillColorsAndShapes(list);

            // With no item selected, both split parts read as empty strings rather than null, and
            // SelectedOptListItem is null.
            Assert.Equal("", list.SelectedValue);
            Assert.Equal("", list.SelectedGroup);
            Assert.Null(list.SelectedOptListItem);
        }
    }
}
