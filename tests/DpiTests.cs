/*
 * Checks how DPIHelper turns the Control Panel\Desktop registry values into ScallingFactor. With
 * Win8DpiScaling set, the factor follows the screen (144 / 96 = 1.5) whatever LogPixels says.
 * Without it, LogPixels decides.
 */
using Melraria.Utils.Helpers;
using Microsoft.Win32;
using Xunit;

namespace Melraria.Tests
{
    /// <summary>
    /// The test command runs these under an Xvfb screen of 2560x1440 at 144 dots per inch.
    /// </summary>
    public class DpiTests
    {
        /// <summary>
        /// DesktopDPIOverride is reset to "0" on each call so that no value from an earlier test
        /// carries over.
        /// </summary>
        static float ScalingFactor(string win8DpiScaling, string logPixels)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(@"Control Panel\Desktop\"))
            {
                key.SetValue("Win8DpiScaling", win8DpiScaling);
                key.SetValue("LogPixels", logPixels);
                key.SetValue("DesktopDPIOverride", "0");
            }
            // The factor is static state, so it has to be read again after the registry writes
            // before ScallingFactor reflects them.
            DPIHelper.ReadScallingLevelRegistry();
            return DPIHelper.ScallingFactor;
        }

        [Fact]
        public void Win8ScalingReadsTheScreenDpi()
        {
            Assert.Equal(1.5f, ScalingFactor("1", "96"));
        }

        [Fact]
        public void OnlyLogPixels240ScalesWithoutWin8Scaling()
        {
            Assert.Equal(1.5f, ScalingFactor("0", "240"));
            // 120 would be 1.25 on a 96 base, yet the expected factor stays 1, so only 240 counts
            // as scaled here.
            Assert.Equal(1f, ScalingFactor("0", "120"));
        }

        [Fact]
        public void AMissingOverrideValueStillScales()
        {
            ScalingFactor("1", "96");
            using (var key = Registry.CurrentUser.CreateSubKey(@"Control Panel\Desktop\"))
                key.DeleteValue("DesktopDPIOverride");

            DPIHelper.ReadScallingLevelRegistry();

            Assert.Equal(1.5f, DPIHelper.ScallingFactor);
        }
    }
}
