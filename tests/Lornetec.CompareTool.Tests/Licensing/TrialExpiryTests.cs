using System;
using System.IO;
using System.Linq;
using Lornetec.ExceptionHandling;
using Lornetec.Licensing;
using Lornetec.Settings;
using Xunit;

namespace Lornetec.CompareTool.Tests.Licensing
{
    /// <summary>
    /// The trial expiry as LegacyValidator stores it (src/ is not in the test project, so it is
    /// written here the same way: Unix seconds, digits reversed, under "legacyDesktop").
    /// </summary>
    [Collection("SettingsStore")]
    public class TrialExpiryTests
    {
        [Theory]
        [InlineData(-1, true)]
        [InlineData(1, false)]
        [InlineData(null, false)]
        public void TrialExpiryIsReadBackAsLegacyValidatorWritesIt(int? daysFromNow, bool expired)
        {
            SettingsStore.RootFolder = Path.Combine(Path.GetTempPath(), "Lornetec.Tests", Guid.NewGuid().ToString("N"));
            ProductInfoProvider.Setup(() => new ProductInfo { ProductId = "ElraVan.Tests" });
            if (daysFromNow != null)
            {
                long expiration = DateTimeOffset.UtcNow.AddDays(daysFromNow.Value).ToUnixTimeSeconds();
                new SettingsNamespace("legacyDesktop").String("trialExpiration_ElraVan.Tests").Value =
                    string.Concat(expiration.ToString().Reverse());
            }

            Assert.Equal(expired, new Validator(null, null, null, null, null).IsTrialExpired());
        }
    }
}
