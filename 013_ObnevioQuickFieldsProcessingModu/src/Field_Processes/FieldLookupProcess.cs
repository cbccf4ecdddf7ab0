using Obnevio.Collections;
using Obnevio.Project.Data;
using Obnevio.Project.Data.Runtime;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.Connection.Utilities;
using Obnevio.QuickFields.Utilities;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Obnevio.QuickFields.ProcessingModule.Field_Processes
{
    /// <summary>
    /// Looks up a field in a data source and uses its value in other output fields for the record.
    /// </summary>
    public class FieldLookupProcess : FieldProcess
    {
        public LookupOptionFlags Options { get; set; }

        public Criteria Criteria { get; set; }

        public FieldLookupProcess()
        {
            Criteria = new Criteria();
        }

        /// <summary>
        /// Populates the process from its XML definition
        /// </summary>
        /// <param name="reader"></param>
        public override void ReadXml(XmlReader reader)
        {
            // The base reads Name, source, trigger and action first, so the reader must be left
            // positioned on the criteria element before Criteria.ReadXml runs.
            base.ReadXml(reader);

            Criteria.ReadXml(reader);
            // The optional elements are only consumed when present and only in this order; a
            // different order in the XML leaves the later ones unread.
            if (reader.Name == "OptionFlags")
            {
                Options = (LookupOptionFlags)Enum.Parse(typeof(LookupOptionFlags), reader.ReadElementContentAsString());
            }
            if (reader.Name == "LoggingLevel")
            {
                // The logging level is read only to advance the reader past it; its value is
                // discarded.
                reader.ReadElementContentAsString();
            }
            if (reader.Name == "VerificationMark")
            {
                // The verification mark is likewise skipped so the reader ends past this process's
                // elements.
                reader.ReadElementContentAsString();
            }
        }

        public override IEnumerable<ProcessFieldResult> ProcessField(Field field, IDictionary<string, object> tokens)
        {
            List<ProcessFieldResult> results = new List<ProcessFieldResult>();

            try
            {
                using (Adapter adapter = new Adapter(Source))
                {
                    adapter.CreateAdapter();
                    // Tokens are resolved into a copy so the configured Criteria keeps its token
                    // text and can be reused on the next trigger.
                    Criteria runtimeCriteria = new Criteria(Criteria);
                    List<Pair<string, string>> data = null;

                    // Parse tokens.
                    using (TokenResolverEx parser = new TokenResolverEx(tokens))
                    {
                        // Criteria values are resolved against document field tokens only; column
                        // tokens do not exist until the query has run.
                        parser.CustomTokenCallback = ResolveFieldToken;
                        parser.UserData = tokens;
                        parser.CustomShouldResolveTokenCallback = ShouldResolveFieldToken;

                        // A custom query resolves its parameters instead of the criterion values;
                        // the two sets are never both resolved.
                        if (runtimeCriteria.HasCustomQuery)
                        {
                            foreach (InputParameter param in runtimeCriteria.CustomCriteriaParameters)
                            {
                                param.Value = parser.ResolveTokens(param.Value);
                            }
                        }
                        else
                        {
                            foreach (Criterion item in runtimeCriteria)
                            {
                                string token = parser.ResolveTokens(item.Value);
                                item.Value = token;
                            }
                        }
                    }

                    // The command is built from the resolved copy, so it must come after token
                    // resolution.
                    adapter.InitializeCommand(runtimeCriteria);

                    try
                    {
                        // On a type mismatch data stays null, so the code below falls through to
                        // the no-match path.
                        data = adapter.ExecuteFirstResult();
                    }
                    catch (DataTypeMismatchException dtm)
                    {
                        // There was incompatible data.
                        dtm.HandleProcessingException();
                    }

                    // An empty row is treated the same as no row at all.
                    if (data == null || data.Count == 0) // No data found
                    {
                        results.AddRange(ProcessNullResults(tokens));
                    }
                    else
                    {
                        results.AddRange(ProcessResults(tokens, data));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is handed off and an empty or partial result list is returned rather
                // than thrown.
                ex.HandleProcessingException();
            }

            return results;
        }

        /// <summary>
        /// Processes field data when a result is returned from the query. Field data
        /// is resolved using tokens from the query result. This routine returns a collection 
		/// of fields that should be set in a document.
        /// </summary>
        /// <returns>A collection of fields to set to document. This collection is never null.</returns>

        protected IEnumerable<ProcessFieldResult> ProcessResults(IDictionary<string, object> tokens, List<Pair<string, string>> results)
        {
            List<ProcessFieldResult> processResults = new List<ProcessFieldResult>();

            try
            {
                // Throws if Action is not an OutputFieldProcessAction, for example a verification
                // action; the catch below then leaves the list as filled so far.
                foreach (Field field in (Action as OutputFieldProcessAction).OutputFields)
                {
                    bool verified = true;
                    // The verified flag from token resolution is not used; every output field is
                    // marked verified below.
                    string output = ResolveResultTokens(tokens, results, field.Value, out verified);

                    // Always verify this field.
                    ProcessFieldResult result = new ProcessFieldResult(
                        new Field(field.Name, output),
                        false,
                        true,
                        false);

                    // This lookup has no effect on the result.
                    object o = GetFieldTokenValue(field.Name, tokens);

                    processResults.Add(result);
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }

            return processResults;
        }

        /// <summary>
        /// Processes field data when a result is not returned from the query. 
        /// </summary>
        /// <returns></returns>
        protected IEnumerable<ProcessFieldResult> ProcessNullResults(IDictionary<string, object> tokens)
        {
            List<ProcessFieldResult> processResults = new List<ProcessFieldResult>();

            foreach (Field field in (Action as OutputFieldProcessAction).OutputFields)
            {
                // The current field value decides whether there is anything to clear.
                object o = GetFieldTokenValue(field.Name, tokens);
                //Verification happens if LookupOptionFlags.FieldVerification is set.
                bool isVerified = Options.HasFlag(LookupOptionFlags.FieldVerification) ? false : true;

                //Data is cleared if LookupOptionFlags.ClearFields is set and field data is not empty or null.
                bool clearData = false;
                // Clearing is only requested when the field holds data, so empty fields are not
                // reported as changed.
                if (Options.HasFlag(LookupOptionFlags.ClearFields) && !FieldValueUtility.IsEmpty(o))
                {
                    clearData = true;
                }

                // Every output field gets an empty value; only the flags differ by option.
                processResults.Add(new ProcessFieldResult(
                     new Field(field.Name, string.Empty),
                     false,
                     isVerified,
                     clearData
                     ));
            }

            return processResults;
        }
    }
}
