/*
 * Numbered QuickFields field service types (0 through 7), with missing-XML-documentation warnings
 * turned off for the undocumented members.
 */
#pragma warning disable 1591

namespace Obnevio.QuickFields.RepositoryAccess {
    
    
    /// <summary>
    /// Specifies a QuickFields field service type
    /// </summary>
    public enum FieldServiceEnum {
        
        /// <summary>
        /// Zero is the default for any unassigned FieldServiceEnum, so unset values read as other.
        /// </summary>
        other = 0,
        
        FieldFormat_LongDate = 1,
        
        FieldFormat_LongDateTime = 2,
        
        FieldFormat_ShortTime = 3,
        
        FieldFormat_Currency = 4,
        
        FieldFormat_Percentage = 5,
        
        FieldFormat_Scientific = 6,
        
        FieldFormat_Custom = 7,
    }
}

#pragma warning restore 1591
