/*
 * Checks that three resource properties of Localization.Languages return their exact English text.
 */
using Localization.Languages;
using Xunit;

namespace Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void PropertiesReturnTheirText()
        {
            Assert.Equal("OK", Resources.OK);
            Assert.Equal("Intel Optane Memory", Resources.PRODUCT_NAME);
            Assert.Equal("Restart required", Resources.REBOOT_REQUIRED_HEADER);
        }
    }
}
