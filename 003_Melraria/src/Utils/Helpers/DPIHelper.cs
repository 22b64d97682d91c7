/*
 * Works out a display scaling factor from the current user's desktop registry values and from the
 * screen's device capabilities. ReadScallingLevelRegistry is the entry point: it resets the
 * results, stores the raw registry strings, then takes a branch that either reaches GetScaleFactor
 * or leaves the factor at 1. GetScaleFactor also sets DpiScalingFactor as a side effect, so that
 * property holds a value only after a branch that reached it.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Melraria.Utils.Helpers
{
    public static class DPIHelper
    {
        [DllImport("gdi32.dll")]
        static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        [DllImport("user32.dll")]
        static extern IntPtr GetDC(IntPtr hWnd);
        
        /// <summary>
        /// Index values passed to GetDeviceCaps: VERTRES is the visible height in pixels,
        /// DESKTOPVERTRES is the full desktop height before scaling, and LOGPIXELSX and LOGPIXELSY
        /// are logical pixels per inch.
        /// </summary>
        public enum DeviceCap
        {
            VERTRES = 10,
            DESKTOPVERTRES = 117,
            LOGPIXELSY = 90,
            LOGPIXELSX = 88,
            HORZRES = 8
        }

        public static float DpiScalingFactor
        {
            get;
            set;
        }
        public static float ScallingFactor
        {
            get;
            set;
        }
        public static string DesktopDpiOverrideValue
        {
            get; set;
        }
        public static string LogPixelValue
        {
            get;
            set;
        }
        public static string Win8DpiScallingValue
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults are set before the registry is read, so a missing key or an exception caught
        /// below leaves ScallingFactor at 1.
        /// </summary>
        public static void ReadScallingLevelRegistry()
        {
            //Default value
            ScallingFactor = 1;

            Win8DpiScallingValue = string.Empty;
            LogPixelValue = string.Empty;
            DesktopDpiOverrideValue = string.Empty;

            try
            {
                using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop\"))
                if (registryKey != null)
                {

                    // A missing value reads as an empty string.
                    Win8DpiScallingValue = registryKey.GetValue("Win8DpiScaling", string.Empty).ToString();
                    LogPixelValue = registryKey.GetValue("LogPixels", string.Empty).ToString();
                    DesktopDpiOverrideValue = registryKey.GetValue("DesktopDPIOverride", string.Empty).ToString();
                    
                    // Only the exact string "1" takes this branch; any other value, including an
                    // empty one, goes to GetSupportedScaleFactor.
                    if(Win8DpiScallingValue == "1")
                    {
                        SameScaleFactor();
                    }
                    else
                    {
                        GetSupportedScaleFactor();
                        
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message, ex);
            }
        }

        private static void DifferentScaleFactor()
        {
            ScallingFactor = GetScaleFactor();

        }

        /// <summary>
        /// Only a LogPixels value of exactly "240" leads to measuring the screen, and then only a
        /// DESKTOPVERTRES of 1440 or more calls GetScaleFactor. Lower heights leave ScallingFactor
        /// unchanged, which is 1 when this is called from ReadScallingLevelRegistry. Any other
        /// LogPixels string sets the factor to 1.
        /// </summary>
        public static void GetSupportedScaleFactor()
        {
            if (LogPixelValue == "240")
            {
                System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
                IntPtr hdc = graphics.GetHdc();
                int HResolution = GetDeviceCaps(hdc, (int)DeviceCap.DESKTOPVERTRES);
                graphics.ReleaseHdc(hdc);
                graphics.Dispose();

                if (HResolution < 900)
                {
                }
                else if (HResolution >= 900 && HResolution < 1080)
                {
                }

                else if (HResolution >= 1080 && HResolution < 1440)
                {
                }
                else if (HResolution >= 1440)
                {
                    ScallingFactor = GetScaleFactor();
                }
            }
            else
            {
                ScallingFactor = 1f;
            }
        }

        private static void SameScaleFactor()
        {
            ScallingFactor = GetScaleFactor();
        }

        private static float GetScaleFactor()
        {
            try
            {
                System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
                IntPtr hdc = graphics.GetHdc();
                int HResolution = GetDeviceCaps(hdc, (int)DeviceCap.VERTRES);
                int PhysicalHeight = GetDeviceCaps(hdc, (int)DeviceCap.DESKTOPVERTRES);
                int LogPixelsX = GetDeviceCaps(hdc, (int)DeviceCap.LOGPIXELSX);
                graphics.ReleaseHdc(hdc);
                graphics.Dispose();

                // For example, with DESKTOPVERTRES 1080 and VERTRES 864, scaleFactor is 1.25.
                float scaleFactor = (float)PhysicalHeight / HResolution;

                // LOGPIXELSX is divided by 96, so 144 gives 1.5; a result above 1 is returned in
                // preference to the height ratio, which is used only when logical DPI is 96 or
                // less.
                DpiScalingFactor = LogPixelsX / 96f;

                if (DpiScalingFactor > 1)
                    return DpiScalingFactor;

                return scaleFactor;
            }
            catch (Exception)
            {
                // A failure in creating Graphics or in the GDI calls yields a neutral factor of 1.
                return 1;
            }
        }
    }
}
