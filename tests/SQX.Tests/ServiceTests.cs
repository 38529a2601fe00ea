/*
 * Checks that GetDescription returns the Running status's [Description] text, not its member name.
 */
using SQX.DataModel;
using SQX.ViewModel;
using Xunit;

namespace SQX.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void GetDescriptionGivesTheStatusText()
        {
            Assert.Equal("Running query", Service.GetDescription(MainWindowViewModel.ActiveThreadStatus.Running));
        }
    }
}
