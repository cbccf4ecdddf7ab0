/*
 * Declares a COM enumerator of scheduled work items, reached through IUnknown and bound by its
 * interface GUID.
 */
namespace Obnevio.QuickFields.Agent.Runtime.Windows
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Provides a derivative interface for a task scheduler schedule enumeration
    /// </summary>
    [Guid("148BD528-A2AB-11CE-B11F-00AA00530503")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IEnumWorkItems
    {
        /// <summary>
        /// PreserveSig returns the raw HRESULT instead of throwing, so callers must check the
        /// returned int and the Fetched count themselves.
        /// </summary>
        [PreserveSig]
        int Next([In] UInt32 RequestCount, out IntPtr Names, out UInt32 Fetched);

        void Skip([In] UInt32 Count);

        void Reset();

        void Clone([MarshalAs(UnmanagedType.Interface)] out IEnumWorkItems EnumWorkItems);
    }
}
