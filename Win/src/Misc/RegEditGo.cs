using System.Diagnostics;
using Microsoft.Win32;

namespace Win.Misc
{
    public class RegEditGo
    {
        /// <summary>
        /// Opens the Registry Editor at keyPath (HKEY_...\...): it opens at the LastKey it stored.
        /// </summary>
        public static void GoTo(string keyPath, string valueName)
        {
            using (RegistryKey regedit = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Applets\Regedit"))
                regedit.SetValue("LastKey", @"Computer\" + keyPath);

            // -m opens a new window even where one is already open.
            Process.Start("regedit.exe", "-m");
        }
    }
}
