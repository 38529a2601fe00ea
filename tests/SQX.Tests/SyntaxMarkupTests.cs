/*
 * Checks which words SyntaxMarkup puts into the hint list for each language, and that a server it
 * can't read adds nothing.
 */
using System.Linq;
using Microsoft.AnalysisServices.AdomdClient;
using SQX.DataModel;
using Xunit;

namespace SQX.Tests
{
    public class SyntaxMarkupTests
    {
        [Fact]
        public void SqlMarkupListsItsKeywordsAsReserved()
        {
            var objects = new SyntaxMarkup(Service.SourceType.SourceSQL).LanguageObjects;

            // Every item is reserved, so no keyword group of the SQL definition uses the
            // "Function" colour.
            Assert.All(objects, o => Assert.IsType<LanguageReserved>(o));
            Assert.Contains(objects, o => o.ObjectName == "SELECT");
            Assert.Contains(objects, o => o.ObjectName == "VARCHAR");
            Assert.Contains(objects, o => o.ObjectName == "UPDATE");
        }

        [Fact]
        public void MdxMarkupListsKeywordsAsReservedAndFunctionWordsAsFunctions()
        {
            var objects = new SyntaxMarkup(Service.SourceType.SourceOLAP).LanguageObjects;

            // Single also requires each word to be listed once; no server functions are added
            // here.
            Assert.IsType<LanguageReserved>(objects.Single(o => o.ObjectName == "SELECT"));
            Assert.IsType<LanguageReserved>(objects.Single(o => o.ObjectName == "AND"));
            Assert.IsType<LanguageFunction>(objects.Single(o => o.ObjectName == "CrossJoin"));
        }

        [Fact]
        public void MdxFunctionsFromAServerThatCantBeReadLeaveTheListAsItWas()
        {
            var markup = new SyntaxMarkup(Service.SourceType.SourceOLAP);
            int count = markup.LanguageObjects.Count;

            // Without a connection string, opening fails; SetMDXFuncs swallows the failure and
            // leaves the count unchanged.
            markup.SetMDXFuncs(new AdomdConnection());

            Assert.Equal(count, markup.LanguageObjects.Count);
        }
    }
}
