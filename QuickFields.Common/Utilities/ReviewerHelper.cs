using System;
using System.Linq;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Connection.Models.Rest;
using Obnevio.QuickFields.Interfaces;

namespace Obnevio.QuickFields.Utilities
{
    /// <summary>
    /// Works out the review state a new document of a class that requires review starts in.
    /// </summary>
    public static class ReviewerHelper
    {
        /// <summary>
        /// With no reviewers listed, or with the signed-in user among them, the document waits for
        /// this user's review (NeedsReview). Other required reviewers (all listed ones when
        /// RequireAll is set) make it wait for additional review as well.
        /// </summary>
        public static DocumentReviewState GetReviewState(ReviewOptions reviewOptions, IAccountService accountService)
        {
            if (reviewOptions == null || reviewOptions.Reviewers.Count == 0)
            {
                return DocumentReviewState.NeedsReview;
            }

            User user = accountService.GetCurrentUser();
            bool isReviewer = user != null && reviewOptions.Reviewers.Any(r => string.Equals(r.UserName, user.Name, StringComparison.OrdinalIgnoreCase));
            bool othersRequired = reviewOptions.Reviewers.Any(r => (reviewOptions.RequireAll || r.IsRequired)
                && (user == null || !string.Equals(r.UserName, user.Name, StringComparison.OrdinalIgnoreCase)));

            DocumentReviewState state = DocumentReviewState.ReadyForExport;
            if (isReviewer)
            {
                state |= DocumentReviewState.NeedsReview;
            }
            if (othersRequired || !isReviewer)
            {
                state |= DocumentReviewState.NeedsAdditionalReview;
            }
            return state;
        }
    }
}
