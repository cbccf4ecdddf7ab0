using System.Collections.Generic;
using System.Security;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.Interfaces
{
    /// <summary>
    /// Creates and runs the post-processing actions applied to stored repository entries (012 LFCEPostProcessingService).
    /// </summary>
    public interface ILFCEPostProcessingService
    {
        /// <summary>The action for a PostProcess Type, or null for an unknown type.</summary>
        ILFCEPostProcess CreatePostProcess(string type);

        void RunGroupActions(List<PostProcessingGroup> groups, int rawType, int originalEntryID, int resolvedEntryID, SecureString connString, Obnevio.TokenResolver tokenResolver);
    }
}
