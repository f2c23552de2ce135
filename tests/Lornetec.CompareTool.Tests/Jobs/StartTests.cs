using Lornetec.Licensing;
using Xunit;

namespace Lornetec.CompareTool.Tests.Jobs
{
    public class StartTests
    {
        [Fact]
        public void SecondStartOpensTermsFirst()
        {
            using (var program = new ProgramContainer())
            {
                program.Get<MainUiLauncher>().Launch();
                Assert.Equal(new[] { "Terms" }, program.Windows.Opened);
                Assert.False(program.Get<Validator>().Activated);
            }
        }
    }
}
