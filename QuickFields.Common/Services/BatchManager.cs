/*
 * Derives batch folder paths under RootDirectory and creates folders when they are first needed.
 * The current configuration ID and batch ID are shared state: an open-configuration event switches
 * the ID and clears the batch. The next read of CurrentBatchID or OutputDirectory then starts a
 * fresh batch. The lookup methods list the configuration and batch folders found on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Interfaces;

namespace Obnevio.QuickFields.Services
{
    /// <summary>
    /// Keeps the batches on disk: RootDirectory\&lt;application configuration ID&gt;\&lt;batch ID&gt;\ with
    /// Documents (the local store's .qfd files) and Output (the runtime's page and token files).
    /// Opening an application configuration starts a new batch for it.
    /// </summary>
    public class BatchManager : IBatchService
    {
        private const string DefaultConfigurationID = "Default";
        private string currentApplicationConfigurationID = DefaultConfigurationID;
        private string currentBatchID;

        public BatchManager(IEventAggregator eventAggregator)
        {
            // Passing true keeps a strong reference to the handler in the aggregator, so the
            // subscription stays as long as the aggregator does.
            eventAggregator.GetEvent<OpenApplicationConfigurationEvent>().Subscribe(args =>
            {
                // A null configuration, or one with a null ID, maps back to the "Default" folder.
                currentApplicationConfigurationID = args.NewConfiguration?.ID ?? DefaultConfigurationID;
                currentBatchID = null;
            }, true);
        }

        public string RootDirectory { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Obnevio", "Quick Fields", "Batches");

        /// <summary>
        /// The batch of the current application configuration, started on first use.
        /// </summary>
        public string CurrentBatchID
        {
            get
            {
                if (currentBatchID == null)
                {
                    // The "N" format gives 32 hex digits without hyphens, unlike the hyphenated
                    // IDs that GenerateBatchItemID returns.
                    currentBatchID = Guid.NewGuid().ToString("N");
                    // CreateDirectory also makes every missing parent folder and does nothing if
                    // the path exists.
                    Directory.CreateDirectory(Path.Combine(RootDirectory, currentApplicationConfigurationID, currentBatchID, "Documents"));
                }
                return currentBatchID;
            }
        }

        public string OutputDirectory
        {
            get
            {
                // Reading this property can itself start a new batch, through CurrentBatchID.
                string directory = Path.Combine(RootDirectory, currentApplicationConfigurationID, CurrentBatchID, "Output");
                Directory.CreateDirectory(directory);
                return directory;
            }
        }

        public string GenerateBatchItemID()
        {
            return Guid.NewGuid().ToString();
        }

        public bool HasDocuments(string applicationConfigurationID)
        {
            // Only files directly inside a Documents folder count. A batch whose Documents folder
            // holds only subfolders reads as empty.
            return GetDocumentDirectories(applicationConfigurationID).Any(d => Directory.EnumerateFiles(d).Any());
        }

        public string[] GetDocumentDirectories(string applicationConfigurationID)
        {
            string directory = Path.Combine(RootDirectory, applicationConfigurationID ?? DefaultConfigurationID);
            if (!Directory.Exists(directory))
            {
                return new string[0];
            }
            // Batch folders without a Documents subfolder are skipped.
            return Directory.GetDirectories(directory).Select(b => Path.Combine(b, "Documents")).Where(Directory.Exists).ToArray();
        }

        public string GetDocumentsDirectory(string batchID)
        {
            // Searches every configuration folder for the batch ID and takes the first one that
            // has it.
            string batchDirectory = Directory.Exists(RootDirectory)
                ? Directory.GetDirectories(RootDirectory).Select(c => Path.Combine(c, batchID)).FirstOrDefault(Directory.Exists)
                : null;
            // If the batch is not found, the path falls under the current configuration and is
            // created. An unknown ID therefore yields a new empty folder rather than an error.
            string directory = Path.Combine(batchDirectory ?? Path.Combine(RootDirectory, currentApplicationConfigurationID, batchID), "Documents");
            Directory.CreateDirectory(directory);
            return directory;
        }

        public IEnumerable<Batch> GetBatches()
        {
            if (!Directory.Exists(RootDirectory))
            {
                return Enumerable.Empty<Batch>();
            }
            // Every subfolder of a configuration folder is listed as a batch, even one without
            // Documents, with only its configuration ID and UTC creation time filled in.
            return Directory.GetDirectories(RootDirectory).SelectMany(c => Directory.GetDirectories(c).Select(b => new Batch
            {
                ApplicationConfigurationID = Path.GetFileName(c),
                CreationDate = Directory.GetCreationTimeUtc(b)
            })).ToList();
        }

        public DateTime GetLatestBatchCreationDate(string applicationConfigurationID)
        {
            // Gives DateTime.MinValue when the configuration has no batch. IDs match
            // case-sensitively here.
            return GetBatches().Where(b => b.ApplicationConfigurationID == applicationConfigurationID)
                .Select(b => b.CreationDate).DefaultIfEmpty(DateTime.MinValue).Max();
        }
    }
}
