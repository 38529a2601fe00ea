/*
 * Picks the tooltip template for a help-list entry by the simple name of its runtime type. A
 * database object, a reserved language word and a language function each have their own template,
 * and any other type gets null. The three templates are set as properties, normally from XAML.
 */
using System.Windows;
using System.Windows.Controls;
using SQX.DataModel;

namespace SQX.ViewModel
    {
    public class ToolTipTemplateSelector : DataTemplateSelector
        {
        #region *** FIELDS ***

        private DataTemplate _structureTemplate;
        private DataTemplate _syntaxTemplate;
        private DataTemplate _functionTemplate;


        #endregion
        public DataTemplate structureTemplate { get { return _structureTemplate; } set { _structureTemplate = value; } }
        public DataTemplate syntaxTemplate { get { return _syntaxTemplate; } set { _syntaxTemplate = value; } }
        public DataTemplate functionTemplate { get { return _functionTemplate; } set { _functionTemplate = value; } }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
            // The match is on exact type names, so a renamed or derived class would not find its
            // template and would fall through to null.
            string typeName = item.GetType().Name;
            switch (typeName)
                {
                case "DatabaseElement":
                    return structureTemplate;
                case "LanguageReserved":
                    return syntaxTemplate;
                case "LanguageFunction":
                    return functionTemplate;
                default: break;
                }

            return null;
            }
        }
    }
