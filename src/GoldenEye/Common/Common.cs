namespace GoldenEye.Common
{
    using System;
    using System.Collections.Generic;

    public static class Common
    {
        public const string UnmanagedWalkerIpcChannelPort = "GoldenEye";

        /// <summary>
        /// UIA control type names in the order of their COM ids, from UIA_ButtonControlTypeId (50000).
        /// </summary>
        private static readonly string[] ControlTypeNames =
        {
            "Button", "Calendar", "CheckBox", "ComboBox", "Edit", "Hyperlink", "Image", "ListItem", "List", "Menu",
            "MenuBar", "MenuItem", "ProgressBar", "RadioButton", "ScrollBar", "Slider", "Spinner", "StatusBar", "Tab", "TabItem",
            "Text", "ToolBar", "ToolTip", "Tree", "TreeItem", "Custom", "Group", "Thumb", "DataGrid", "DataItem",
            "Document", "SplitButton", "Window", "Pane", "Header", "HeaderItem", "Table", "TitleBar", "Separator", "SemanticZoom",
            "AppBar"
        };

        /// <summary>
        /// Gives the bare control type name, as the managed capture writes it; an unknown id throws.
        /// </summary>
        public static string ConvertAutomationComControlIdToControlType(int controlTypeId)
        {
            return ControlTypeNames[controlTypeId - 50000];
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
            {
                action(item);
            }
        }
    }
}
