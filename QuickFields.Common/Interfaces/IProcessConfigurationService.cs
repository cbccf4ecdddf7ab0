using System.Collections.Generic;
using System.Threading.Tasks;
using Obnevio.QuickFields.Configuration;

namespace Obnevio.QuickFields.Interfaces
{
    /// <summary>
    /// The processing configurations (sessions, document classes) the Quick Fields server offers.
    /// </summary>
    public interface IProcessConfigurationService
    {
        Task<IEnumerable<ConfigurationItem>> GetConfigurationItemsAsync(ConfigurationType configurationType);
    }
}
