namespace Obnevio.QuickFields.Agent.Runtime.Windows
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Provide access to a native task scheduler property sheet
    /// </summary>
    [Guid("4086658a-cbbb-11cf-b604-00c04fd8d565")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IProvideTaskPage
    {
        /// <summary>
        /// phPage receives a native property sheet page handle, and fPersistChanges selects whether
        /// edits are saved.
        /// </summary>
        void GetPage([In] Int32 tpType, [In] Boolean fPersistChanges, out IntPtr phPage);
    }
}
