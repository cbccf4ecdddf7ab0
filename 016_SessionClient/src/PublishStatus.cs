namespace SessionClient
{
  /// <summary>
  ///  Each object in the repository has a PublishResult.  This result indicates where the publishing operation stopped and how far it got through.
  ///  The values are ordered so checking against ranges is possible.  i.e.  status  &lt; 10 indicates some operation prior to the object being 
  ///  successfully published.
  /// </summary>
  public enum PublishStatus
  {
    ToBeCreated = 1,
    ToBeUpdated = 2,
    /// <summary>
    /// Successes sit in 11-19 and failures start at 21, so new values must stay inside their tens
    /// band.
    /// </summary>
    Created = 11,
    Updated = 12,
    CreateFailed = 21,
    UpdateFailed = 22,
    PublishFailed = 23,
    CleanupFailed = 24, //this status is an indication that publishing succeed but the delete of the local import directory failed.
    FileNotFound = 25,
    NotFound = 26,
    /// <summary>
    /// From 31 onward: connection, naming and access failures.
    /// </summary>
    ConnectionError = 31,
    NameConflict = 32,
    NoAccessRight=33,
    NoPrivilege=34,
    FileFormatError=35,
  }
}
