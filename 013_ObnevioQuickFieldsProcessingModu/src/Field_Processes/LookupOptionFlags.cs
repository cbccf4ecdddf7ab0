using System;
using System.Linq;

namespace Obnevio.QuickFields.ProcessingModule.Field_Processes
{
    /// <summary>
    /// Bitwise flags for customizing the behavior of a lookup step. 
    /// </summary>
    /// <Remarks>
    /// <para>
    /// Notes:
    ///     You may apply multiple flags at the same time. 
    ///     The default for this enumeration is <paramref name="ClearFields"/>
    ///     Example:  var options = ClearFields | FieldVerification
    ///     The setting has no effect when the used as a function in a field. 
    /// </para>
    /// </Remarks>
    [Flags]
    public enum LookupOptionFlags
    {
        /// <summary>
        /// The FieldVerification setting allows the option to put a Not Verified lookup value  in the action field list  when a match is not made.
        /// </summary>
        FieldVerification = 1,
        /// <summary>
        /// FieldIcons is a placeholder setting. Currently the only way to add/remove icon entries from the field is in the VirtualList action.
        /// </summary>
        FieldIcons = 2,
        /// <summary>
        /// The ProtectOutputFields setting prevents a destination field of this CurrentLookup action from being cleared of content before attempting the lookup. This allows surety that a Not Verified or icons will be passed to the action field that are several lookup actions later.
        /// </summary>
        ProtectOutputFields = 4,
        /// <summary>
        /// The ClearFields setting allows all produced fields from a lookup source until a match is made. Any CurrentLookup firing that does not have a ClearFields setting will append to the produced field list. This setting will override ProtectOutputFields in not allowing clearing of fields. This is the default setting.
        /// </summary>
        ClearFields = 8,
        /// <summary>
        /// The VerbosityLevel setting  updates the QuickFields execution log with a register every time a lookup action succeeds or  
        /// </summary>
        VerbosityLevel = 32768
    }
}
