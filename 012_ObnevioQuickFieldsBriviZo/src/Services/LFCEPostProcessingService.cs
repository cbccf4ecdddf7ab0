/*
 * Creates post-process actions from a type string, and runs the actions of each group whose
 * trigger matches a raw check-in type. RunGroupActions opens one repository connection and checks
 * each group in turn. It then calls each action's non-public instance Run method by reflection,
 * passing both entry IDs, the connection and the token resolver. A failure inside one group is
 * handled and the loop goes on to the next group.
 */
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.RepositoryAccess;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using LfConn = Obnevio.QuickFields.RepositoryAccess.BriviZo;

namespace Obnevio.QuickFields.BriviZo.Services
{
    public class LFCEPostProcessingService : ILFCEPostProcessingService
    {
        public ILFCEPostProcess CreatePostProcess(string type)
        {
            // Matching is by substring, so a fully qualified type name such as one ending in
            // "MoveAction" still selects its action.
            if (type.Contains("AssignTagsAction"))
            {
                return new AssignTagsAction();
            }
            else if (type.Contains("AssignFieldsAction"))
            {
                return new AssignFieldsAction();
            }
            else if (type.Contains("AssignTemplateAction"))
            {
                return new AssignTemplateAction();
            }
            else if (type.Contains("MoveAction"))
            {
                return new MoveAction();
            }
            else if (type.Contains("DeleteAction"))
            {
                return new DeleteAction();
            }

            // Unrecognised types yield null, so callers must check the result before use.
            return null;
        }

        /// <summary>
        /// Runs list of assigned groups if they have correct checkin trigger
        /// </summary>
        /// <param name="groups">List of PostProcessingGroups</param>
        /// <param name="originalEntryID">Entry ID of newly created entry</param>
        /// <param name="resolvedEntryID">Entry ID of resolved newly created entry (will be different if newly created entry is a record)</param>
        /// <param name="connString">Connection to Obnevio Server</param>
        /// <param name="tokenResolver">Instanciated Token Resolver to send in</param>
        public void RunGroupActions(List<PostProcessingGroup> groups, int rawType, int originalEntryID, int resolvedEntryID, SecureString connString, TokenResolver tokenResolver)
        {
            // One connection is shared by every group and action and is disposed only after all
            // groups finish.
            using (LfConn lfConn = LfConn.CreateConnection(connString.ConvertSecureStringToString()))
            {
                foreach (var group in groups)
                {
                    try
                    {
                        if (group.ShouldRun(rawType))
                        {
                            foreach (var action in group.Actions)
                            {
                                var method = action.GetType().GetMethod("Run", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

                                // Actions with no non-public instance Run method are skipped
                                // silently.
                                if (method != null)
                                {
                                    // The arguments must match Run's parameter order and types,
                                    // otherwise Invoke throws; exceptions thrown inside Run arrive
                                    // wrapped in a TargetInvocationException.
                                    method.Invoke(action, new Object[] { originalEntryID, resolvedEntryID, lfConn, tokenResolver });
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The catch sits inside the group loop, so an exception stops the rest of
                        // that group's actions but not later groups.
                        ex.HandleProcessingException();
                    }
                }
            }
        }
    }
}
