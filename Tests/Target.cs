using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BelteLor;
using BelteLor.ISP;
using CyUSB;
using Xunit;

// The simulated board and Configuration are one per process, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Reaches the simulated board as EVVEFENForm does, from the folder that holds the program's
    /// data files.
    /// </summary>
    static class Target
    {
        public static readonly string Folder = Path.GetDirectoryName(typeof(Target).Assembly.Location);

        public static II2CInterface Open(ProgrammerType type)
        {
            Environment.CurrentDirectory = Folder;
            switch (type)
            {
                case ProgrammerType.EvvefenUsb:
                    USBDeviceList devices = new USBDeviceList(CyConst.DEVICES_CYUSB);
                    ROVAUSBInterface.DownloadFirmware(devices[0x0618, 0x1004] as CyUSBDevice, "EVVEFENDongleFirmware.hex");
                    return new ROVAUSBInterface(devices[0x04B4, 0xDE01] as CyUSBDevice);
                case ProgrammerType.FTDI:
                    return new FTDIUSBInterface(FTDIUSBInterface.GetFtdiChannelInfos()[0].LocId, 400000);
                default:
                    ParallelInterface parallel = new ParallelInterface(0x378, 9);
                    Assert.True(parallel.Init());
                    return parallel;
            }
        }

        /// <summary>
        /// Runs a threaded ISP operation to its end; returns its error, or null on success.
        /// </summary>
        public static string Run(EVVEFENIsp isp, Action start)
        {
            string error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            isp.OnProgramComplete += sender => done.Set();
            isp.OnOperationError += (sender, message) => { error = message; done.Set(); };
            start();
            Assert.True(done.Wait(TimeSpan.FromMinutes(5)));
            return error;
        }

        public static byte[] Image(int length, int seed)
        {
            byte[] image = new byte[length];
            new Random(seed).NextBytes(image);
            return image;
        }

        public static T Control<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        /// <summary>
        /// Pumps the form's messages until the condition holds.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddMinutes(5);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }
    }
}
