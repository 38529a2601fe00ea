using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Xml.Linq;
using Microsoft.AnalysisServices.AdomdClient;

namespace SQX.DataModel
{
    /// <summary>
    /// One language's syntax definition, read from the resources: the colours, the keyword groups
    /// that use them, and the hint list's keywords and functions.
    /// </summary>
    public class SyntaxMarkup
    {
        #region *** FIELDS ***

        /// <summary>
        /// Colour name to its foreground and font weight, kept as text.
        /// </summary>
        private Dictionary<string, string[]> colors = new Dictionary<string, string[]>();
        /// <summary>
        /// Upper-cased word to the name of its group's colour.
        /// </summary>
        private Dictionary<string, string> keywords = new Dictionary<string, string>();

        #endregion

        #region *** CONSTRUCT ***

        public SyntaxMarkup(Service.SourceType type)
        {
            LanguageObjects = new List<LanguageObject>();
            string definition = type == Service.SourceType.SourceOLAP ? Properties.Resources.mdxSyntax : Properties.Resources.sqlSyntax;
            XElement root = XElement.Parse(definition);
            XNamespace ns = root.Name.Namespace;
            foreach (XElement color in root.Elements(ns + "Color"))
            {
                colors[(string)color.Attribute("name")] = new[] { (string)color.Attribute("foreground"), (string)color.Attribute("fontWeight") ?? "Normal" };
            }
            foreach (XElement group in root.Descendants(ns + "Keywords"))
            {
                string colorName = (string)group.Attribute("color");
                foreach (XElement word in group.Elements(ns + "Word"))
                {
                    keywords[word.Value.ToUpper()] = colorName;
                    if (colorName == "Function")
                        LanguageObjects.Add(new LanguageFunction(word.Value, "Function"));
                    else
                        LanguageObjects.Add(new LanguageReserved(word.Value));
                }
            }
        }

        #endregion

        #region *** METHODS ***

        public List<LanguageObject> LanguageObjects { get; private set; }

        /// <summary>
        /// Adds the server's MDX functions (the MDSCHEMA_FUNCTIONS rowset). A connection found
        /// closed is closed again. When the server can't be read, the list keeps only the
        /// language's own words, and the model's loading reports the failure.
        /// </summary>
        public void SetMDXFuncs(AdomdConnection con)
        {
            bool wasClosed = con.State != ConnectionState.Open;
            try
            {
                if (wasClosed)
                    con.Open();
                DataSet functions = con.GetSchemaDataSet("MDSCHEMA_FUNCTIONS", null);
                foreach (DataRow row in functions.Tables[0].Rows)
                {
                    LanguageObjects.Add(new LanguageFunction(row["FUNCTION_NAME"].ToString(), row["DESCRIPTION"].ToString()));
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (wasClosed && con.State == ConnectionState.Open)
                    con.Close();
            }
        }

        /// <summary>
        /// Gives each whole word of the range that is in a keyword group the foreground and weight
        /// of that group's colour. The handler is unhooked meanwhile, so the colouring raises no
        /// TextChanged of its own.
        /// </summary>
        public void TryColorSyntax(RichTextBox box, TextChangedEventHandler handler, TextRange range)
        {
            box.TextChanged -= handler;
            var words = new List<KeyValuePair<TextRange, string>>();
            for (TextPointer p = range.Start; p != null && p.CompareTo(range.End) < 0; p = p.GetNextContextPosition(LogicalDirection.Forward))
            {
                if (p.GetPointerContext(LogicalDirection.Forward) != TextPointerContext.Text)
                    continue;
                string run = p.GetTextInRun(LogicalDirection.Forward);
                foreach (Match m in Regex.Matches(run, @"\w+"))
                {
                    string colorName;
                    TextPointer end = p.GetPositionAtOffset(m.Index + m.Length);
                    if (end.CompareTo(range.End) <= 0 && keywords.TryGetValue(m.Value.ToUpper(), out colorName) && colors.ContainsKey(colorName))
                        words.Add(new KeyValuePair<TextRange, string>(new TextRange(p.GetPositionAtOffset(m.Index), end), colorName));
                }
            }
            // The ranges are all found before any is formatted, since formatting splits the runs.
            foreach (var word in words)
            {
                string[] color = colors[word.Value];
                word.Key.ApplyPropertyValue(TextElement.ForegroundProperty, new BrushConverter().ConvertFromString(color[0]));
                word.Key.ApplyPropertyValue(TextElement.FontWeightProperty, new FontWeightConverter().ConvertFromString(color[1]));
            }
            box.TextChanged += handler;
        }

        #endregion
    }
}
