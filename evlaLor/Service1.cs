using System;
using System.ServiceProcess;
using System.Net.Sockets;
using Microsoft.Win32;

using devcon_dlls;
using mxsps;

namespace evlaLor
{
    /// <summary>
    /// Finds up to two serial ports on each of two onboard devices at start and applies the line
    /// mode stored per port in the registry; nothing runs after start.
    /// </summary>
    public class Service1 : ServiceBase
    {
        private System.ComponentModel.IContainer components;

        private int MAX_SERIAL_PORT_NUMBER = 2;
        private int[] index;
        private int[] PortNum;
        private int[] index2;
        private int[] PortNum2;     // default value of COM number is -1
		
        public Service1()
        {
            InitializeComponent();
            this.index  = new int[this.MAX_SERIAL_PORT_NUMBER];
            this.PortNum = new int[this.MAX_SERIAL_PORT_NUMBER];
            this.index2 = new int[this.MAX_SERIAL_PORT_NUMBER];
            this.PortNum2 = new int[this.MAX_SERIAL_PORT_NUMBER];
        }

        public void StartService(string[] args)
        {
            OnStart(args);
        }

        public void StopService()
        {
            OnStop();
        }

        /// <summary>
        /// A missing "COM&lt;n&gt;" registry value throws inside the loop's try, so the remaining
        /// ports of that device are skipped and the error is printed; the second device is still
        /// handled.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            string VidPid       = "VEN_1393&DEV_1022&SUBSYS_10221393&REV_00";
            string InstanceID    = "5&dabb595&0&6800E4";
            string InstanceID2   = "5&DABB595&0&6000E4";


            // If this key is absent, reg is null and every GetValue call throws, which the catch
            // blocks print.
            RegistryKey reg = Registry.LocalMachine.OpenSubKey(@"Software\Selmeria", true);

            // Slots must be reset to -1 before the lookup, since the loop treats -1 as "no port in
            // this slot".
            for (int x = 0; x < this.MAX_SERIAL_PORT_NUMBER; x++)
            {
                this.index[x] = -1;
                this.PortNum[x] = -1;
            }

            IntPtr Num1 = IntPtr.Zero;
            devcon_dlls.devcon_dlls.GetPortsName(VidPid, InstanceID,
                this.PortNum, this.index, ref Num1);

            try
            {
                // Ports are taken in slot order; an empty slot is skipped rather than ending the
                // loop.
                for (int i = 0; i < this.MAX_SERIAL_PORT_NUMBER; i++)
                    if (this.PortNum[i] != -1)
                    {
                        System.Console.WriteLine(String.Format("COM{0}", this.PortNum[i]));
                        // 讀取 Selmeria SIF 存放 serial port type 的直

                        // SIF device, set port
                        string regValue = reg.GetValue(String.Format("COM{0}", this.PortNum[i])).ToString();

                        System.Console.WriteLine(String.Format("COM{0}:{1}", this.PortNum[i], regValue));

                        // The registry value must be a whole number string, e.g. "1"; anything
                        // else makes ToInt32 throw, before the handle is opened, and is printed below.
                        int mode = System.Convert.ToInt32(regValue);

                        // A separate handle is opened and closed per port, so one failure leaves
                        // no handle open for the next.
                        IntPtr hSP = mxsps.mxsps.mxsp_open();
                        mxsps.mxsps.mxsp_set_interface(hSP, this.PortNum[i], mode);
                        mxsps.mxsps.mxsp_close(hSP);
                    }
            }
            catch (Exception exc)
            {
                System.Console.Error.WriteLine(exc.Message);
            }

            for (int x = 0; x < this.MAX_SERIAL_PORT_NUMBER; x++)
            {
                this.index2[x] = -1;
                this.PortNum2[x] = -1;
            }

            IntPtr Num2 = IntPtr.Zero;
            // Same lookup as for the first device, differing only in instance ID; results go to
            // separate arrays so both sets stay intact.
            devcon_dlls.devcon_dlls.GetPortsName(VidPid, InstanceID2,
                this.PortNum2, this.index2, ref Num2);

            try
            {
                for (int i = 0; i < this.MAX_SERIAL_PORT_NUMBER; i++)
                    if (this.PortNum2[i] != -1)
                    {
                        System.Console.WriteLine(String.Format("COM{0}", this.PortNum2[i]));
                        // 讀取 Selmeria SIF 存放 serial port type 的直

                        // SIF device, set port
                        string regValue = reg.GetValue(String.Format("COM{0}", this.PortNum2[i])).ToString();

                        System.Console.WriteLine(String.Format("COM{0}:{1}", this.PortNum2[i], regValue));

                        int mode = System.Convert.ToInt32(regValue);
                        IntPtr hSP = mxsps.mxsps.mxsp_open();
                        mxsps.mxsps.mxsp_set_interface(hSP, this.PortNum2[i], mode);
                        mxsps.mxsps.mxsp_close(hSP);
                    }
            }
            catch (Exception exc)
            {
                System.Console.Error.WriteLine(exc.Message);
            }

            // Closed only after both devices are done, since both loops read from this key.
            if (reg != null)
                reg.Close();
        }

        protected override void OnStop()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);


        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "Service1";
        }
    }

}
