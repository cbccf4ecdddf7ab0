/*
 * An updater whose update step does nothing. On dispose it releases the connection and database
 * COM objects held as context services, ignoring COM exceptions.
 */
using LFSO110Lib;
using System.Runtime.InteropServices;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters
{
    public class QF8DocumentClassDocumentUpdater : UpdaterBase
    {
        protected override void OnRunUpdate()
        {
        }

        protected override void Dispose(bool dispose)
        {
            try
            {
                Marshal.ReleaseComObject(this.GetService<ILFConnection>());
                Marshal.ReleaseComObject(this.GetService<ILFDatabase>());
            }
            catch (COMException)
            {
            }
            base.Dispose(dispose);
        }
    }
}
