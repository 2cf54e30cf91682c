/*
 * Selects list items by value after the lists have been filled, for restoring a saved task into
 * its form; values with no matching item are ignored, and no item is ever unselected here.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;

namespace TaskScheduler.Helpers
{
    /// <summary>
    /// This class can be used to Select items after databinding server controls
    /// </summary>
    internal class SelectControlsHelper
    {
        public static void SetSelectedValue(DropDownList ddl, string value)
        {
            ListItem item = ddl.Items.FindByValue(value);

            if (item != null)
                item.Selected = true;
        }

        public static void SetSelectedValue(RadioButtonList ddl, string value)
        {
            ListItem item = ddl.Items.FindByValue(value);

            if (item != null)
                item.Selected = true;
        }

        public static void SetSelectedValues(CheckBoxList ddl, string value)
        {
            foreach (ListItem item in ddl.Items)
            {
                // A substring test on the comma-separated string, not a split: for "2,6" the items
                // with values "2" and "6" are ticked. A null value throws.
                if (value.Contains(item.Value))
                    item.Selected = true;
            }
        }
    }
}
