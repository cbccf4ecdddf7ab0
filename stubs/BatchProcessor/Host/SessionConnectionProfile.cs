// Stands in for the batch-processing designer: SessionConnectionProfile, the profile type a session's
// connections are validated with.
namespace Obnevio.BatchProcessor
{
    public class SessionConnectionProfile : ConnectionProfile
    {
    }
}
