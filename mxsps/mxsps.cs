/*
 * Declares native entry points in mxsp.dll for opening a handle, listing interfaces, reading and
 * setting a port's serial mode and closing the handle, plus an enum naming the serial mode values.
 */
using System;
using System.Runtime.InteropServices;

namespace mxsps
{
   public  class mxsps
    {
        /// <summary>
        /// The returned handle is the fd that the get, set and close calls take, so open must come
        /// first and close last.
        /// </summary>
        [DllImport("mxsp.dll", EntryPoint = "mxsp_open", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr mxsp_open();

        [DllImport("mxsp.dll", EntryPoint = "msxp_list_interface", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int msxp_list_interface();

        [DllImport("mxsp.dll", EntryPoint = "mxsp_close", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern void mxsp_close(IntPtr fd);

        //Gets the current serial mode of the port.
        [DllImport("mxsp.dll", EntryPoint = "mxsp_get_interface", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int mxsp_get_interface(IntPtr fd, int port_no);

        //Sets the serial mode of the port.
        [DllImport("mxsp.dll", EntryPoint = "mxsp_set_interface", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int mxsp_set_interface(IntPtr fd, int port_no, int port_interface);
    }

    [FlagsAttribute]
    public enum _SERIALIF_MODE_
    {
        SIF_MODE_RS232 = 0,
        SIF_MODE_RS485_2W = 0x1,
        SIF_MODE_RS422 = 0x2,
        /// <summary>
        /// Under FlagsAttribute, 0x3 equals SIF_MODE_RS485_2W | SIF_MODE_RS422, so that combination
        /// prints as SIF_MODE_RS485_4W.
        /// </summary>
        SIF_MODE_RS485_4W = 0x3,
        SIF_MODE_UNKNOWN = 0x4
    }
}
