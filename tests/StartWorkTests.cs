/*
 * Checks that starting Service1 reads each port's mode from the registry key Software\Selmeria and
 * that the mxsps get calls then report those modes for COM3 to COM6. Each test writes a ports file
 * that maps two board instances to two ports each, points DEVCON_PORTS and MXSP_STATE into its own
 * temp folder, and deletes the registry key. Modes are read back by opening a handle, querying
 * each port and closing it.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

using mxsps;

namespace evlaLor.Tests
{
    /// <summary>
    /// Environment variables and Mono's registry path are process-wide, so every test that
    /// touches them stays in this one class.
    /// </summary>
    public class StartWorkTests : IDisposable
    {
        /// <summary>
        /// Board1 owns COM3 and COM4 in the ports file, and Board2 owns COM5 and COM6.
        /// </summary>
        private const string Board1 = "VEN_1393&DEV_1022&SUBSYS_10221393&REV_00 5&DABB595&0&6800E4";
        private const string Board2 = "VEN_1393&DEV_1022&SUBSYS_10221393&REV_00 5&DABB595&0&6000E4";

        /// <summary>
        /// Shared by every test, because the registry path can be set only once, before the
        /// registry is first used.
        /// </summary>
        private static readonly string RegistryFolder = NewFolder();
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder and state
        /// file.
        /// </summary>
        private readonly string folder = NewFolder();

        static StartWorkTests()
        {
            // Mono reads this once, when the registry is first touched.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", RegistryFolder);
        }

        public StartWorkTests()
        {
            File.WriteAllLines(Path.Combine(folder, "ports.txt"), new[]
            {
                Board1 + " 0 COM3",
                Board1 + " 1 COM4",
                Board2 + " 0 COM5",
                Board2 + " 1 COM6",
            });
            Environment.SetEnvironmentVariable("DEVCON_PORTS", Path.Combine(folder, "ports.txt"));
            Environment.SetEnvironmentVariable("MXSP_STATE", Path.Combine(folder, "modes.state"));
            // Passing false means a missing key does not throw, so every test starts with no
            // stored settings.
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Selmeria", false);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static string NewFolder()
        {
            return Directory.CreateDirectory(
                Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        }

        /// <summary>
        /// Value i goes to COM(i+3). For example, SetModes("1","2") writes COM3="1" and COM4="2".
        /// </summary>
        private static void SetModes(params string[] modes)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Selmeria"))
            {
                for (int i = 0; i < modes.Length; i++)
                    key.SetValue(String.Format("COM{0}", i + 3), modes[i]);
            }
        }

        /// <summary>
        /// Reads ports in the same order SetModes writes them, so the result lines up with its
        /// arguments.
        /// </summary>
        private static int[] ModesOfPorts3To6()
        {
            IntPtr hSP = mxsps.mxsps.mxsp_open();
            int[] modes = new int[4];
            for (int i = 0; i < modes.Length; i++)
                modes[i] = mxsps.mxsps.mxsp_get_interface(hSP, i + 3);
            mxsps.mxsps.mxsp_close(hSP);
            return modes;
        }

        [Fact]
        public void StartSetsEveryConfiguredPortOnBothBoards()
        {
            SetModes("1", "2", "3", "0");

            new Service1().StartService(new string[0]);

            Assert.Equal(new[] { 1, 2, 3, 0 }, ModesOfPorts3To6());
        }

        [Fact]
        public void ValueThatIsNoNumberSkipsTheRestOfItsBoardOnly()
        {
            // COM3 holds no number, so COM4 on the same board is also left unset, while Board2's
            // ports are still set.
            SetModes("RS422", "2", "3", "1");

            new Service1().StartService(new string[0]);

            const int unknown = (int)_SERIALIF_MODE_.SIF_MODE_UNKNOWN;
            Assert.Equal(new[] { unknown, unknown, 3, 1 }, ModesOfPorts3To6());
        }

        [Fact]
        public void StartWithoutSettingsKeySetsNothingAndPrintsEachBoardsError()
        {
            // Stderr is swapped for a StringWriter and restored in finally, even if the start
            // throws.
            TextWriter standardError = Console.Error;
            StringWriter errors = new StringWriter();
            Console.SetError(errors);
            try
            {
                new Service1().StartService(new string[0]);
            }
            finally
            {
                Console.SetError(standardError);
            }

            const int unknown = (int)_SERIALIF_MODE_.SIF_MODE_UNKNOWN;
            Assert.Equal(new[] { unknown, unknown, unknown, unknown }, ModesOfPorts3To6());
            // Expects exactly one non-empty error line for each of the two boards.
            Assert.Equal(2, errors.ToString().Split(
                new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Length);
        }

        [Fact]
        public void GetInterfaceReturnsTheStoredModeAndListReachesItsEntryPoint()
        {
            IntPtr hSP = mxsps.mxsps.mxsp_open();
            // Port 7 is not in the ports file, yet setting it is expected to return 0 and to be
            // read back.
            Assert.Equal(0, mxsps.mxsps.mxsp_set_interface(hSP, 7, (int)_SERIALIF_MODE_.SIF_MODE_RS422));
            Assert.Equal((int)_SERIALIF_MODE_.SIF_MODE_RS422, mxsps.mxsps.mxsp_get_interface(hSP, 7));
            mxsps.mxsps.mxsp_close(hSP);

            Assert.Equal(1, mxsps.mxsps.msxp_list_interface());
        }
    }
}
