using Obnevio.QuickFields.Connection;
using System.Collections.Generic;

namespace SessionClient
{
  public interface IRepository
  {
    /// <summary>
    /// Rolls back through the given connector, returning results as PublishResult objects.
    /// </summary>
    IList<PublishResult> Rollback(HttpConnector httpConnector);

    /// <summary>
    ///  Remove the object from this repository.
    /// </summary>
    bool RemoveAt(int idx);
  }
}
