/*
 * Flag values for a share kind; IPC equals Printer|Device, and Special is the sign bit set
 * unchecked.
 */
using System;
using System.ComponentModel;

namespace Autodesk.ProcessPower.Common
{
    /// <summary>
    /// ShareType
    /// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
    [Flags]
    public enum ShareType
    {
        Disk = 0x0,
        Printer = 0x1,
        Device = 0x2,
        IPC = 0x3,
        Special = unchecked((int)0x80000000),
    }
}
