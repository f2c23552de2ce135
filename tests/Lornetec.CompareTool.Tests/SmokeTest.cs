using Xunit;
namespace Lornetec.CompareTool.Tests
{
    public class SmokeTest
    {
        [Fact]
        public void Runs() => Assert.True(true);
    }
}
