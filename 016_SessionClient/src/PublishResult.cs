/*
 * Describes the outcome of one publish or cleanup action, and Rollback creates one for each
 * cleanup that fails.
 */
using Obnevio.QuickFields.Connection;

namespace SessionClient
{
    public class PublishResult
    {
        public string ObjectName { get; set; }
        public ObjectType ObjectType { get; set; }
        public PublishStatus Status { get; set; }
        public string Message { get; set; }

        public PublishResult()
        {

        }
    }
}
