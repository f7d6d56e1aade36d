/*
 * Checks that ProgramCommand's ToString gives the window name for a Run link and null for an Open
 * link.
 */
using QuadaTra.GeneralClass;
using Xunit;

namespace CalneRexTools.Tests
{
    public class ProgramCommandTests
    {
        [Fact]
        public void RunLinkNamesTheWindowAndAnyOtherVerbNothing()
        {
            Assert.Equal("NasLogin", new ProgramCommand("QuadaTra://Run/NasLogin").ToString());
            Assert.Null(new ProgramCommand("QuadaTra://Open/NasLogin").ToString());
        }
    }
}
