namespace SQX.DataModel
{
    /// <summary>
    /// An item of the hint list. ToolTipTemplateSelector tells the kinds apart by their type names.
    /// </summary>
    public abstract class LanguageObject
    {
        protected LanguageObject(string name, string description)
        {
            ObjectName = name;
            Description = description;
        }

        public string ObjectName { get; private set; }
        public string Description { get; private set; }
    }

    /// <summary>
    /// A cube, dimension, hierarchy, level, table, view, procedure or function of the database,
    /// with what it is.
    /// </summary>
    public class DatabaseElement : LanguageObject
    {
        public DatabaseElement(string name, string description) : base(name, description)
        {
        }
    }

    /// <summary>
    /// A keyword of the language.
    /// </summary>
    public class LanguageReserved : LanguageObject
    {
        public LanguageReserved(string word) : base(word, null)
        {
        }
    }

    /// <summary>
    /// A function of the language.
    /// </summary>
    public class LanguageFunction : LanguageObject
    {
        public LanguageFunction(string name, string description) : base(name, description)
        {
        }
    }
}
