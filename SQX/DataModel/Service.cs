using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SQX.DataModel
{
    /// <summary>
    /// Shared helpers of the views and view models: the source types, enum descriptions and the
    /// editor's text.
    /// </summary>
    public static class Service
    {
        #region *** FIELDS ***

        public enum SourceType
        {
            [Description("Analysis Services")]
            SourceOLAP,
            [Description("SQL Server")]
            SourceSQL
        }

        /// <summary>
        /// Typed characters that never open the hint popup: punctuation, operators and closing
        /// brackets. "[" is not among them, since it starts an MDX name.
        /// </summary>
        public static readonly List<string> IgnoredSymbols = new List<string>
        {
            ",", ".", ";", ":", "(", ")", "]", "}", "+", "-", "*", "/", "=", "<", ">", "'", "\"", "!", "&", "|", "%", "^", "~", "?"
        };

        #endregion

        #region *** METHODS ***

        /// <summary>
        /// The value's [Description] text, or its name when it has none.
        /// </summary>
        public static string GetDescription(Enum value)
        {
            var attribute = value.GetType().GetField(value.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false)
                .FirstOrDefault() as DescriptionAttribute;
            return attribute == null ? value.ToString() : attribute.Description;
        }

        /// <summary>
        /// The text that the connection window appends to its title.
        /// </summary>
        public static string SourceTypeTitle(SourceType type)
        {
            return type == SourceType.SourceOLAP ? "OLAP cube (MDX)" : "SQL database (SQL)";
        }

        /// <summary>
        /// The element of that name in the template of the TabItem that holds item; null when
        /// there is none.
        /// </summary>
        public static FrameworkElement GetElementFromTabItemTemplate(TabControl tabControl, ItemContainerGenerator generator, object item, string name)
        {
            TabItem tabItem = generator.ContainerFromItem(item) as TabItem;
            if (tabItem == null || tabItem.Template == null)
                return null;
            tabItem.ApplyTemplate();
            return tabItem.Template.FindName(name, tabItem) as FrameworkElement;
        }

        /// <summary>
        /// The text of the whole document.
        /// </summary>
        public static string GetQueryText(RichTextBox box)
        {
            return new TextRange(box.Document.ContentStart, box.Document.ContentEnd).Text;
        }

        /// <summary>
        /// The lowercased fragment typed before the caret since the last blank or separator, a
        /// leading "[" kept: "sel" gives "sel", "[Meas" gives "[meas"; "" when there is none.
        /// </summary>
        public static string FindLastWord(RichTextBox box)
        {
            string before = new TextRange(box.Document.ContentStart, box.CaretPosition).Text;
            int start = before.Length;
            while (start > 0 && !char.IsWhiteSpace(before[start - 1]) && !IgnoredSymbols.Contains(before[start - 1].ToString()))
                start--;
            return before.Substring(start).ToLower();
        }

        #endregion
    }
}
