using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace MelneVex.Web.Controls
{
    /// <summary>
    /// Reperesents a Grouping element in the list
    /// </summary>
    public class ListGroup
    {
        internal ListItem groupItem;
        internal List<OptListItem> itemList;

        /// <summary>
        /// Constructs the default list Group
        /// </summary>
        public ListGroup()
        {
            groupItem = new ListItem();
            itemList = new List<OptListItem>();
            // This attribute marks the item as a group header, which RenderContents writes as an
            // optgroup instead of an option.
            groupItem.Attributes[OptGroupDropDownList.optGroupAttributeKey] = "1";
        }

        /// <summary>
        /// Constructs the list Group with text and value 
        /// </summary>
        /// <param name="text"></param>
        /// <param name="value"></param>
        public ListGroup(string text, string value)
        {
            groupItem = new ListItem(text, value);
            itemList = new List<OptListItem>();
            // This attribute marks the item as a group header, which RenderContents writes as an
            // optgroup instead of an option.
            groupItem.Attributes[OptGroupDropDownList.optGroupAttributeKey] = "1";
        }

        /// <summary>
        /// Text corresponding to the group
        /// </summary>
        public string Text
        {
            get
            {
                return groupItem.Text;
            }
            set
            {
                groupItem.Text = value;
            }
        }

        /// <summary>
        /// Value of the Group
        /// </summary>
        public string Value
        {
            get
            {
                return groupItem.Value;
            }
            set
            {
                groupItem.Value = value;
            }
        }

        /// <summary>
        /// List o items in the group
        /// </summary>
        public List<OptListItem> Items
        {
            get
            {
                return itemList;
            }
            set
            {
                itemList = value;
            }
        }
    }

    /// <summary>
    /// Represents a ListBox with option Group. 
    /// Adds an Group Tag to the list of items 
    /// </summary>
    public class OptGroupListBox : ListBox
    {
        private string currentGroup = string.Empty;

        private List<ListGroup> groupList = new List<ListGroup>();

        /// <summary>
        /// Overrides the View State Save to save all new attributes to the view state
        /// </summary>
        /// <returns></returns>
        protected override object SaveViewState()
        {
            // Slot 0 holds the base view state and slot n+1 holds the attributes of item n, so a
            // list of 3 items gives an array of length 4.
            object[] states = new object[this.Items.Count + 1];
            object baseState = base.SaveViewState();
            states[0] = baseState;
            bool hasItemAttributes = false;
            for (int itemIndex = 0; itemIndex < this.Items.Count; itemIndex++)
            {
                if (this.Items[itemIndex].Attributes.Count > 0)
                {
                    hasItemAttributes = true;
                    // Keys and values are stored flat as key, value pairs, so an item with 2
                    // attributes gives an array of length 4.
                    object[] itemState = new object[this.Items[itemIndex].Attributes.Count * 2];
                    int attributeIndex = 0;
                    foreach (string key in this.Items[itemIndex].Attributes.Keys)
                    {
                        itemState[attributeIndex++] = key;
                        itemState[attributeIndex++] = this.Items[itemIndex].Attributes[key];
                    }
                    states[itemIndex + 1] = itemState;
                }
            }
            // The flag is true once any item has attributes; when none do, only the base state is
            // returned, and LoadViewState tells the two shapes apart by checking for object[].
            if (hasItemAttributes)
            {
                return states;
            }
            return baseState;
        }

        /// <summary>
        /// Overrides the View State Load to load all new attributes to the view state
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            if (savedState == null)
            {
                return;
            }
            // A plain base state means no item had attributes when the state was saved.
            if (savedState is object[])
            {
                object[] states = (object[])savedState;
                // The base state goes first so the item collection is rebuilt before attributes
                // are put back by index.
                base.LoadViewState(states[0]);
                for (int itemIndex = 1; itemIndex < states.Length; itemIndex++)
                {
                    if (states[itemIndex] != null)
                    {
                        object[] itemState = (object[])states[itemIndex];
                        for (int attributeIndex = 0; attributeIndex < itemState.Length; attributeIndex += 2)
                        {
                            // This relies on the items being restored in the same order as when
                            // saved, since slot n+1 maps to item n.
                            this.Items[itemIndex - 1].Attributes.Add(itemState[attributeIndex].ToString(), itemState[attributeIndex + 1].ToString());
                        }
                    }
                }
                return;
            }
            base.LoadViewState(savedState);
        }

        /// <summary>
        /// Renders the options along with Group option if the group was set to true
        /// </summary>
        /// <param name="writer"></param>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (this.Items.Count > 0)
            {
                bool selectedWritten = false;
                bool groupStarted = false;

            for (int i = 0; i < this.Items.Count; i++) 
            {        
                ListItem item = this.Items[i];
                if (item.Enabled) 
                {
                    // Group header items are recognised only by the optgroup attribute that
                    // ListGroup sets, so they render as optgroup labels instead of selectable
                    // options.
                    if (item.Attributes[OptGroupDropDownList.optGroupAttributeKey] != null)
                    {
                        // Each new header closes the previous group, because optgroup elements do
                        // not nest.
                        if (groupStarted)
                        {
                            writer.WriteEndTag(OptGroupDropDownList.optGroupAttributeKey);
                        }
                        writer.WriteBeginTag(OptGroupDropDownList.optGroupAttributeKey);
                        writer.WriteAttribute("label", item.Text, true);
                        writer.Write('>');
                        writer.WriteLine();
                        groupStarted = true;
                    }
                    else
                    {
                        writer.WriteBeginTag("option");
                        if (item.Selected)
                        {
                            // The first selected option is allowed, and every later one is passed
                            // to VerifyMultiSelect.
                            if(selectedWritten)
                            {
                                this.VerifyMultiSelect();
                            }
                            selectedWritten = true;
                            writer.WriteAttribute("selected", "selected");
                        }
                        writer.WriteAttribute("value", item.Value, true);
                        if (item.Attributes.Count > 0) 
                        {
                            item.Attributes.Render(writer);
                        }
                        if (this.Page != null) 
                        {
                            // Each rendered value is registered with event validation so that a
                            // posted-back combined value is accepted.
                            this.Page.ClientScript.RegisterForEventValidation(this.UniqueID, item.Value);
                        }
                        writer.Write('>');
                        HttpUtility.HtmlEncode(item.Text, writer);
                        writer.WriteEndTag("option");
                        writer.WriteLine();

                    }
                }
            }

            // This closes the last group left open by the loop.
            if (groupStarted)
            {
                writer.WriteEndTag(OptGroupDropDownList.optGroupAttributeKey);
            }

            }        
        }

        /// <summary>
        /// Adds the group tag with the text as name
        /// </summary>
        /// <param name="text"></param>
        public void AddGroup(string text)
        {
            AddGroup(text, text);
        }

        /// <summary>
        /// Adds the group tag with the text and value given
        /// </summary>
        /// <param name="text"></param>
        /// <param name="value"></param>
        public void AddGroup(string text, string value)
        {
            ListGroup group = new ListGroup(text, value);
            groupList.Add(group);
            this.Items.Add(group.groupItem);
            // Items added after this call belong to this group until the next AddGroup.
            currentGroup = value;
        }


        /// <summary>
        /// Adds an item to the list box. 
        /// </summary>
        /// <param name="text"></param>
        /// <param name="value"></param>
        public void AddItem(string text, string value)
        {
            // The stored value is the item value, the separator, then the value of the most recent
            // group, so AddItem("Red", "r") after AddGroup("Colors", "c") stores "r#c".
            ListItem item = new ListItem(text, value + OptGroupDropDownList.separator + currentGroup);
            this.Items.Add(item);
        }

        /// <summary>
        /// This property gives an OptListItem for the selected Item
        /// </summary>
        public OptListItem SelectedOptListItem
        {
            get
            {
                // This returns null when nothing is selected; otherwise it splits the combined
                // value into value and GroupValue.
                return (this.SelectedItem == null) ? null : OptListItem.Parse(this.SelectedItem.Text, this.SelectedItem.Value);
            }
        }

        /// <summary>
        /// This property gives the text of the Group selected
        /// </summary>
        public string SelectedGroup
        {
            get
            {
                if (String.IsNullOrEmpty(base.SelectedValue))
                {
                    return string.Empty;
                }
                else
                {
                    if (base.SelectedValue.IndexOf(OptGroupDropDownList.separator) == -1)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        // Index 1 is the group part of the combined value, so "r#c" gives "c".
                        return base.SelectedValue.Split(new string[] { OptGroupDropDownList.separator }, StringSplitOptions.None)[1];
                    }
                }
            }
        }

        /// <summary>
        /// Over rides the SelectedValue to display the parsed sleected v alue (The part before seperator)
        /// </summary>
        public override string SelectedValue
        {
            get
            {
                // Values without the separator are returned unchanged; otherwise only the part
                // before it is returned, so "r#c" gives "r".
                if (base.SelectedValue.IndexOf(OptGroupDropDownList.separator) == -1)
                {
                    return base.SelectedValue;
                }
                else
                {
                    return base.SelectedValue.Split(new string[] { OptGroupDropDownList.separator }, StringSplitOptions.None)[0];
                }
            }
            set
            {
                // The earlier choice is cleared, then items are matched on the part before the
                // separator, and every matching item is marked selected, including the same value
                // under different groups.
                this.ClearSelection();
                foreach (ListItem item in this.Items)
                {
                    if (item.Value.IndexOf(OptGroupDropDownList.separator) == -1)
                    {
                        if (item.Value == value)
                        {
                            item.Selected = true;
                        }
                    }
                    else
                    {
                        if (item.Value.Split(new string[] { OptGroupDropDownList.separator }, StringSplitOptions.None)[0] == value)
                        {
                            item.Selected = true;
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Represents a DropDownList with option Group. 
    /// Adds an Group Tag to the list of items 
    /// </summary>
    public class OptGroupDropDownList : DropDownList
    {
        /// <summary>
        /// This is both the attribute that marks a group header item and the tag name written for
        /// it.
        /// </summary>
        internal const string optGroupAttributeKey = "optgroup";
        /// <summary>
        /// Item values are stored as value, this separator, then group value, and every getter
        /// splits on it.
        /// </summary>
        internal const string separator = "#";

        private string currentGroup = string.Empty;

        private List<ListGroup> groupList = new List<ListGroup>();

        /// <summary>
        /// Overrides the View State Save to save all new attributes to the view state
        /// </summary>
        /// <returns></returns>
        protected override object SaveViewState()
        {
            // Slot 0 holds the base view state and slot n+1 holds the attributes of item n, so a
            // list of 3 items gives an array of length 4.
            object[] states = new object[this.Items.Count + 1];
            object baseState = base.SaveViewState();
            states[0] = baseState;
            bool hasItemAttributes = false;
            for (int itemIndex = 0; itemIndex < this.Items.Count; itemIndex++)
            {
                if (this.Items[itemIndex].Attributes.Count > 0)
                {
                    hasItemAttributes = true;
                    // Keys and values are stored flat as key, value pairs, so an item with 2
                    // attributes gives an array of length 4.
                    object[] itemState = new object[this.Items[itemIndex].Attributes.Count * 2];
                    int attributeIndex = 0;
                    foreach (string key in this.Items[itemIndex].Attributes.Keys)
                    {
                        itemState[attributeIndex++] = key;
                        itemState[attributeIndex++] = this.Items[itemIndex].Attributes[key];
                    }
                    states[itemIndex + 1] = itemState;
                }
            }
            // The flag is true once any item has attributes; when none do, only the base state is
            // returned, and LoadViewState tells the two shapes apart by checking for object[].
            if (hasItemAttributes)
            {
                return states;
            }
            return baseState;
        }

        /// <summary>
        /// Overrides the View State Load to load all new attributes to the view state
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            if (savedState == null)
            {
                return;
            }
            // A plain base state means no item had attributes when the state was saved.
            if (savedState is object[])
            {
                object[] states = (object[])savedState;
                // The base state goes first so the item collection is rebuilt before attributes
                // are put back by index.
                base.LoadViewState(states[0]);
                for (int itemIndex = 1; itemIndex < states.Length; itemIndex++)
                {
                    if (states[itemIndex] != null)
                    {
                        object[] itemState = (object[])states[itemIndex];
                        for (int attributeIndex = 0; attributeIndex < itemState.Length; attributeIndex += 2)
                        {
                            // This relies on the items being restored in the same order as when
                            // saved, since slot n+1 maps to item n.
                            this.Items[itemIndex - 1].Attributes.Add(itemState[attributeIndex].ToString(), itemState[attributeIndex + 1].ToString());
                        }
                    }
                }
                return;
            }
            base.LoadViewState(savedState);
        }

        /// <summary>
        /// Renders the options along with Group option if the group was set to true
        /// </summary>
        /// <param name="writer"></param>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (this.Items.Count > 0)
            {
                bool selectedWritten = false;
                bool groupStarted = false;

                for (int i = 0; i < this.Items.Count; i++)
                {
                    ListItem item = this.Items[i];
                    if (item.Enabled)
                    {
                        // Group header items are recognised only by the optgroup attribute that
                        // ListGroup sets, so they render as optgroup labels instead of selectable
                        // options.
                        if (item.Attributes[optGroupAttributeKey] != null)
                        {
                            // Each new header closes the previous group, because optgroup elements
                            // do not nest.
                            if (groupStarted)
                            {
                                writer.WriteEndTag(optGroupAttributeKey);
                            }
                            writer.WriteBeginTag(optGroupAttributeKey);
                            writer.WriteAttribute("label", item.Text, true);
                            writer.Write('>');
                            writer.WriteLine();
                            groupStarted = true;
                        }
                        else
                        {
                            writer.WriteBeginTag("option");
                            if (item.Selected)
                            {
                                // The first selected option is allowed, and every later one is
                                // passed to VerifyMultiSelect.
                                if (selectedWritten)
                                {
                                    this.VerifyMultiSelect();
                                }
                                selectedWritten = true;
                                writer.WriteAttribute("selected", "selected");
                            }
                            writer.WriteAttribute("value", item.Value, true);
                            if (item.Attributes.Count > 0)
                            {
                                item.Attributes.Render(writer);
                            }
                            if (this.Page != null)
                            {
                                // Each rendered value is registered with event validation so that
                                // a posted-back combined value is accepted.
                                this.Page.ClientScript.RegisterForEventValidation(this.UniqueID, item.Value);
                            }
                            writer.Write('>');
                            HttpUtility.HtmlEncode(item.Text, writer);
                            writer.WriteEndTag("option");
                            writer.WriteLine();

                        }
                    }
                }

                // This closes the last group left open by the loop.
                if (groupStarted)
                {
                    writer.WriteEndTag(optGroupAttributeKey);
                }

            }
        }

        /// <summary>
        /// Adds the group tag with the text as name
        /// </summary>
        /// <param name="text"></param>
        public void AddGroup(string text)
        {
            AddGroup(text, text);
        }

        /// <summary>
        /// Adds the group tag with the text and value given
        /// </summary>
        /// <param name="text"></param>
        /// <param name="value"></param>
        public void AddGroup(string text, string value)
        {
            ListGroup group = new ListGroup(text, value);
            groupList.Add(group);
            this.Items.Add(group.groupItem);
            // Items added after this call belong to this group until the next AddGroup.
            currentGroup = value;
        }


        /// <summary>
        /// Adds an item to the drop down list.
        /// The neccessary information about the group is embedded in it’s value
        /// </summary>
        /// <param name="text"></param>
        /// <param name="value"></param>
        public void AddItem(string text, string value)
        {
            // The stored value is the item value, the separator, then the value of the most recent
            // group, so AddItem("Red", "r") after AddGroup("Colors", "c") stores "r#c".
            ListItem item = new ListItem(text, value + OptGroupDropDownList.separator + currentGroup);
            this.Items.Add(item);
        }

        /// <summary>
        /// This property gives the text of the Group selected
        /// </summary>
        public string SelectedGroup
        {
            get
            {
                if (String.IsNullOrEmpty(base.SelectedValue))
                {
                    return string.Empty;
                }
                else
                {
                    if (base.SelectedValue.IndexOf(OptGroupDropDownList.separator) == -1)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        // Index 1 is the group part of the combined value, so "r#c" gives "c".
                        return base.SelectedValue.Split(new string[] { OptGroupDropDownList.separator }, StringSplitOptions.None)[1];
                    }
                }
            }
        }

        /// <summary>
        /// Over rides the SelectedValue to display the parsed sleected v alue (The part before seperator)
        /// </summary>
        public override string SelectedValue
        {
            get
            {
                // Values without the separator are returned unchanged; otherwise only the part
                // before it is returned, so "r#c" gives "r".
                if (base.SelectedValue.IndexOf(OptGroupDropDownList.separator) == -1)
                {
                    return base.SelectedValue;
                }
                else
                {
                    return base.SelectedValue.Split(new string[] { OptGroupDropDownList.separator }, StringSplitOptions.None)[0];
                }
            }
            set
            {
                // The earlier choice is cleared, then items are matched on the part before the
                // separator, and every matching item is marked selected, including the same value
                // under different groups.
                this.ClearSelection();
                foreach (ListItem item in this.Items)
                {
                    if (item.Value.IndexOf(OptGroupDropDownList.separator) == -1)
                    {
                        if (item.Value == value)
                        {
                            item.Selected = true;
                        }
                    }
                    else
                    {
                        if (item.Value.Split(new string[] { OptGroupDropDownList.separator }, StringSplitOptions.None)[0] == value)
                        {
                            item.Selected = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This property gives an OptListItem for the selected Item
        /// </summary>
        public OptListItem SelectedOptListItem
        {
            get
            {
                // This returns null when nothing is selected; otherwise it splits the combined
                // value into value and GroupValue.
                return (this.SelectedItem == null) ? null : OptListItem.Parse(this.SelectedItem.Text, this.SelectedItem.Value);
            }
        }
    }

    /// <summary>
    /// Represents a List Item along with the Option Group in it. 
    /// This class is an abstraction for sake of simplicity to be used along with the OptGroupDropDownList
    /// </summary>
    public class OptListItem
    {
        private string groupValue = string.Empty;

        internal ListGroup group;

        internal ListItem item;

        /// <summary>
        /// Initialises the Opt List Item
        /// </summary>
        public OptListItem()
        {
            item = new ListItem();
        }

        /// <summary>
        /// Takes in the text and value as params and instatiates Option List Item
        /// </summary>
        /// <param name="text"></param>
        /// <param name="value"></param>
        public OptListItem(string text, string value)
        {
            item = new ListItem(text, value);
        }


        /// <summary>
        /// Takes in a List Item and creates the OptListItem
        /// </summary>
        public OptListItem(ListItem item)
        {
            // This wraps the given ListItem itself, so setting Text or Value changes that item.
            this.item = item;
        }

        /// <summary>
        /// Takes in the text, value and the ListGroup which owns this Item
        /// </summary>
        /// <param name="text"></param>
        /// <param name="value"></param>
        public OptListItem(string text, string value, ListGroup group)
        {
            item = new ListItem(text, value);
            this.group = group;

        }

        /// <summary>
        /// Text of the item to be displayed
        /// </summary>
        public string Text
        {
            get
            {
                return item.Text;
            }
            set
            {
                item.Text = value;
            }
        }

        /// <summary>
        /// THe value of the item.
        /// </summary>
        public string Value
        {
            get
            {
                return item.Value;
            }
            set
            {
                item.Value = value;
            }
        }

        /// <summary>
        /// The value of the group to which this item belongs
        /// </summary>
        public string GroupValue
        {
            get
            {
                return groupValue;
            }
            set
            {
                groupValue = value;
            }
        }

        internal static OptListItem Parse(string text, string value)
        {
            // Empty values and values without the separator are kept whole, and GroupValue stays
            // empty.
            if (string.IsNullOrEmpty(value))
            {
                return new OptListItem(text, value);
            }
            else
            {
                if (value.IndexOf(OptGroupDropDownList.separator) == -1)
                {
                    return new OptListItem(text, value);
                }
                else
                {
                    // For "r#c" this gives Value "r" and GroupValue "c".
                    string[] valueGroup = value.Split(new string[] { OptGroupDropDownList.separator }, StringSplitOptions.None);
                    OptListItem item = new OptListItem(text, valueGroup[0]);
                    item.GroupValue = valueGroup[1];
                    return item;
                }
            }
        }

        /// <summary>
        /// This method is used to Parse the value from the DropDownList 
        /// </summary>
        /// <param name="listItem"></param>
        public static OptListItem Parse(ListItem listItem)
        {
            // Empty values and values without the separator are kept whole, and GroupValue stays
            // empty.
            if (string.IsNullOrEmpty(listItem.Value))
            {
                return new OptListItem(listItem.Text, listItem.Value);
            }
            else
            {
                if (listItem.Value.IndexOf(OptGroupDropDownList.separator) == -1)
                {
                    return new OptListItem(listItem.Text, listItem.Value);
                }
                else
                {
                    // For "r#c" this gives Value "r" and GroupValue "c".
                    string[] valueGroup = listItem.Value.Split(new string[] { OptGroupDropDownList.separator }, StringSplitOptions.None);
                    OptListItem item = new OptListItem(listItem.Text, valueGroup[0]);
                    item.GroupValue = valueGroup[1];
                    return item;
                }
            }
        }
    }

}
