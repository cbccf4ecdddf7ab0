/*
 * Checks whether a record matching a single configured criterion exists in the process's data
 * source, then marks or clears the verification fields. ReadXml reads the base definition and then
 * a Verification element that supplies the table, column, value and process name. ProcessField
 * fills %Field.NAME% tokens in the criterion values or custom query parameters with the record's
 * current field values. It runs the query through Adapter and keeps the first result row. A
 * non-empty row goes to ProcessResults and no row goes to ProcessNullResults; both need Action to
 * be a FieldVerificationProcessAction.
 */
using Obnevio.Collections;
using Obnevio.Project.Data;
using Obnevio.Project.Data.Runtime;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.Utilities;
using System;
using System.Collections.Generic;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Connection.Utilities;
using System.Xml;
using System.Diagnostics;

namespace Obnevio.QuickFields.ProcessingModule.Field_Processes
{
    public class FieldVerificationProcess : FieldProcess
    {
        public Criteria Criteria { get; private set; }

        public FieldVerificationProcess()
        {
            this.Criteria = new Criteria();
        }

        public override void ReadXml(XmlReader reader)
        {
            base.ReadXml(reader);

            // Must follow base.ReadXml, which leaves the reader just after the action element,
            // where Verification is expected.
            this.ReadCriteria(reader);

            if (reader.Name == "VerificationMark")
            {
                reader.ReadElementContentAsString();
            }
        }

        public override IEnumerable<ProcessFieldResult> ProcessField(Field field, IDictionary<string, object> tokens)
        {
            List<ProcessFieldResult> results = new List<ProcessFieldResult>();

            try
            {
                using (Adapter adapter = new Adapter(this.Source))
                {
                    adapter.CreateAdapter();
                    // Resolved values are assigned on this runtime copy, which is what
                    // InitializeCommand receives.
                    Criteria runtimeCriteria = new Criteria(this.Criteria);
                    List<Pair<string, string>> data = null;

                    // Parse tokens.
                    using (TokenResolverEx parser = new TokenResolverEx(tokens))
                    {
                        // ResolveFieldToken maps %Field.NAME% to the "_Field.NAME_" entry in
                        // tokens. ShouldResolveFieldToken allows resolution only when UserData is
                        // non-null, so UserData must hold tokens.
                        parser.CustomTokenCallback = this.ResolveFieldToken;
                        parser.UserData = tokens;
                        parser.CustomShouldResolveTokenCallback = this.ShouldResolveFieldToken;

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

                    // Runs only after every value is resolved, so the command is built from the
                    // substituted values.
                    adapter.InitializeCommand(runtimeCriteria);

                    try
                    {
                        // A DataTypeMismatchException is only traced; data stays null and the
                        // record is handled as not found.
                        data = adapter.ExecuteFirstResult();
                    }
                    catch (DataTypeMismatchException dtm)
                    {
                        // There was incompatible data.
                        Trace.TraceWarning("ProcessField exception: " + dtm.Message);
                    }

                    if (data == null || data.Count == 0) // No data found
                    {
                        results.AddRange(this.ProcessNullResults(tokens));
                    }
                    else
                    {
                        results.AddRange(this.ProcessResults(tokens, data));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure is traced as a warning, and the list returned is empty because
                // results is filled only at the end.
                Trace.TraceWarning("ProcessField exception: " + ex.Message);
            }

            return results;
        }

        /// <summary>
        /// Processes field data when a result is returned from the query.
        /// </summary>
        /// <returns></returns>
        protected IEnumerable<ProcessFieldResult> ProcessResults(IDictionary<string, object> tokens, List<Pair<string, string>> results)
        {
            List<ProcessFieldResult> processResults = new List<ProcessFieldResult>();

            try
            {
                // A matching record exists, so each field gets a null value, verified set to true
                // and clear set to false; the row's contents are not read.
                foreach (VerificationField vfield in (this.Action as FieldVerificationProcessAction).VerificationFields)
                {
                    // Always verify the field.
                    ProcessFieldResult result = new ProcessFieldResult(
                        new Field(vfield.Name, null),
                        true,
                        true,
                        false);

                    processResults.Add(result);
                }
            }
            catch (Exception ex)
            {
                // Reached, for example, when Action is not a FieldVerificationProcessAction;
                // whatever was collected is still returned.
                ex.HandleApplicationException();
            }

            return processResults;
        }

        /// <summary>
        /// Processes field data when a result is not returned from the query. For a verification
        /// process, all necessary fields are marked for verification.
        /// </summary>
        /// <returns></returns>
        protected IEnumerable<ProcessFieldResult> ProcessNullResults(IDictionary<string, object> tokens)
        {
            List<ProcessFieldResult> processResults = new List<ProcessFieldResult>();

            foreach (VerificationField vfield in (this.Action as FieldVerificationProcessAction).VerificationFields)
            {
                // The field's current value with its tokens resolved, or null when tokens has no
                // entry for it.
                object o = GetFieldTokenValue(vfield.Name, tokens);

                bool clearData = false;
                // With ClearData set and a current value of "ABC", clearData is true; with an
                // empty current value it stays false.
                if (vfield.ClearData && !FieldValueUtility.IsEmpty(o))
                {
                    clearData = true;
                }

                // MarkField set means the field is reported as not verified; every result value is
                // the empty string.
                bool isVerified = vfield.MarkField ? false : true;

                processResults.Add(new ProcessFieldResult(
                    new Field(vfield.Name, string.Empty),
                    true,
                    isVerified,
                    clearData
                    ));
            }

            return processResults;
        }


        #region Methods

        /// <summary>
        /// Reads five child elements by position, without checking their names: table, column,
        /// process name, value and verification level. The name overwrites the Name set by the base
        /// reader. Only this one Verification element becomes Criteria, as one table with one
        /// column/value criterion.
        /// </summary>
        private void ReadCriteria(XmlReader reader)
        {
            // The Verification element is a repeating xml element. We currently only handle single criteria per field.
            if (reader.Name == "Verification")
            {
                reader.Read();

                // Read properties
                string tableName = reader.ReadElementContentAsString();
                string columnName = reader.ReadElementContentAsString();
                this.Name = reader.ReadElementContentAsString();
                string value = reader.ReadElementContentAsString();
                string verificationLevel = reader.ReadElementContentAsString();

                // Populate the criteria.
                this.Criteria.Table = new Table(tableName);
                this.Criteria.Add(new Criterion(new Column(columnName), value));

                // Consumes the Verification end tag so the reader is on the optional
                // VerificationMark.
                reader.ReadEndElement();
            }
        }

        #endregion
    }
}
