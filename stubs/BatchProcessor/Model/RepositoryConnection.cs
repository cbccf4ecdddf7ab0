// Stands in for the batch-processing engine's object model: the repository connection of a document class: the
// volumes the connected user may write to, as the repository listed them.
using System.Collections.Generic;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class RepositoryConnection
    {
        private readonly List<VolumeProperties> volumes = new List<VolumeProperties>();

        public RepositoryConnection(string server, string repository)
        {
            Server = server;
            Name = repository;
        }

        public string Server { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// The volumes listed by the repository.
        /// </summary>
        public List<VolumeProperties> Volumes
        {
            get { return volumes; }
        }

        /// <param name="refreshCache">Whether to list the volumes again; the list here is never stale.</param>
        public IEnumerable<VolumeProperties> GetWriteableVolumes(bool refreshCache)
        {
            return volumes.ToArray();
        }
    }
}
