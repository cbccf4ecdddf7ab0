using System.Collections.Generic;
using System.Threading.Tasks;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.Interfaces
{
    /// <summary>
    /// Tag definitions of a repository connection, cached (012 TagsService).
    /// </summary>
    public interface ITagsService
    {
        void ClearDefinitions();

        Task<IEnumerable<TagDefinition>> GetTagDefinitionsAsync(string connectionID, IEnumerable<string> tagNames);

        Task<IEnumerable<TagDefinition>> GetAllTagsAsync(string connectionID);
    }
}
