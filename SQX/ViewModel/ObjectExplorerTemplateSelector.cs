/*
 * Chooses the object explorer's data template for each tree item by the simple name of the item's
 * runtime type, so a server item and an SQL server item each get their own template. Any other
 * type gets null, which leaves WPF's default lookup in effect.
 */
using System.Windows;
using System.Windows.Controls;
using SQX.DataModel;

namespace SQX.ViewModel
    {
    public class ObjectExplorerTemplateSelector : DataTemplateSelector
        {
        #region *** FIELDS ***

        /// <summary>
        /// Backing fields for the two templates, which are set from XAML through the properties
        /// below.
        /// </summary>
        private DataTemplate _serverTemplate;
        private DataTemplate _sqlServerTemplate;
        public DataTemplate serverTemplate { get { return _serverTemplate; } set { _serverTemplate = value; } }
        public DataTemplate sqlServerTemplate { get { return _sqlServerTemplate; } set { _sqlServerTemplate = value; } }


        #endregion

         
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
            // Only the simple type name is compared, so a subclass of either type does not match
            // and falls to the default case.
            string typeName = item.GetType().Name;
            switch (typeName)
                {
                case "AdomdServer":
                    return serverTemplate;
                case "SqlServer":
                    return sqlServerTemplate;
                default:
                    break;
                }

            return null;
            }
        }
    }
