using System.ComponentModel;
using System.IO;
using Common;
using Data;
using Data.Registry;
using Data.UninstallManager;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class CommonTests
    {
        [Fact]
        public void ProcessPathIsClassified()
        {
            DataContext.MalwareProcesses.Add("Bad.EXE");
            try
            {
                Assert.Equal(ProcessInfoTypeEnum.Other, ProcessInfoHelper.GetProcessInfoTypeEnum(""));
                Assert.Equal(ProcessInfoTypeEnum.System, ProcessInfoHelper.GetProcessInfoTypeEnum(@"C:\Windows\explorer.exe"));
                Assert.Equal(ProcessInfoTypeEnum.Application, ProcessInfoHelper.GetProcessInfoTypeEnum(@"D:\Tools\editor.exe"));
                Assert.Equal(ProcessInfoTypeEnum.Malware, ProcessInfoHelper.GetProcessInfoTypeEnum(@"c:\windows\system32\bad.exe"));
            }
            finally
            {
                DataContext.MalwareProcesses.Clear();
            }
        }

        [Fact]
        public void HiveWhoseKeyCannotBeSavedKeepsItsSizeAndCannotBeCompacted()
        {
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[3000]);
            Hive hive = new Hive(@"\REGISTRY\MACHINE\NO_SUCH_HIVE", file);

            hive.AnalyzeHive();

            Assert.Equal(3000, hive.OldHiveSize);
            Assert.Equal(3000, hive.NewHiveSize);
            Assert.Throws<Win32Exception>(() => hive.CompactHive());
        }

        [Fact]
        public void UninstallerThatExitsNonZeroFails()
        {
            const string uninstallKeyPath = @"SOFTWARE\Tests\Uninstall";
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(uninstallKeyPath + @"\Failing"))
                key.SetValue("UninstallString", "/bin/false");

            ProgramInfo program = new ProgramInfo(Registry.LocalMachine, uninstallKeyPath, "Failing");

            Assert.True(program.Uninstallable);
            Assert.False(program.Uninstall());
        }
    }
}
