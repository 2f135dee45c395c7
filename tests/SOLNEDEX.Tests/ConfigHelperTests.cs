/*
 * Checks the values ConfigHelper gives for keys that are present, absent or missing their value.
 * The assembly attribute switches off parallel test runs across the whole test assembly, because
 * CydarelTests changes static settings shared by every test.
 */
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SOLNEDEX.Tests
{
    public class ConfigHelperTests
    {
        [Fact]
        public void GetAppSettingValueReadsTheShippedSettings()
        {
            Assert.Equal("4", ConfigHelper.GetAppSettingValue("CarPortNum"));
            Assert.Equal("", ConfigHelper.GetAppSettingValue("NoSuchKey"));
        }

        [Fact]
        public void GetConfigValueTakesTheFirstMatchingAdd()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path,
                "<configuration><connectionStrings><add key=\"Db\" value=\"first\" /></connectionStrings>"
                + "<appSettings><add key=\"Db\" value=\"second\" /><add key=\"Bare\" /></appSettings></configuration>");
            try
            {
                Assert.Equal("first", ConfigHelper.GetConfigValue(path, "Db"));
                // An add element without a value attribute gives null, while a key with no
                // matching add gives the empty string.
                Assert.Null(ConfigHelper.GetConfigValue(path, "Bare"));
                Assert.Equal("", ConfigHelper.GetConfigValue(path, "Missing"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
