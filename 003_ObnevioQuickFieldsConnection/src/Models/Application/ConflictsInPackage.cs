using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    /// <summary>
    /// Conflicts found in a package.
    /// </summary>
    [DataContract(Namespace = "")]
    public class ConflictsInPackage
    {
        /// <summary>
        /// The type of package the reported conflicts are in.
        /// </summary>
        [DataMember]
        public ObjectType PackageType { get; set; }

        /// <summary>
        /// The number of conflicts in the package.
        /// </summary>
        [DataMember]
        public Int32 NumberOfConflicts { get; set; }

        /// <summary>
        /// The position of the package in the ConflictsPackageInit().
        /// </summary>
        [DataMember]
        public Int32 ConflictSessionPosition { get; set; }

        /// <summary>
        /// The name of the conflict
        /// (e.g., field name, tag name, template name).
        /// </summary>
        [DataMember]
        public List<String> Conflicts { get; set; }

        /// <summary>
        /// The type of conflict being reported.
        /// </summary>
        [DataMember]
        public List<ConflictType> ConflictTypes { get; set; }

        /// <summary>
        /// The recommended solution for the conflict.
        /// </summary>
        [DataMember]
        public List<ConflictSolutionType> ConflictSolutions { get; set; }

        /// <summary>
        /// The unique identifier for the conflict
        /// (e.g., field ID, document class ID).
        /// </summary>
        [DataMember]
        public List<Int32> ConflictIds { get; set; }
    }
}
