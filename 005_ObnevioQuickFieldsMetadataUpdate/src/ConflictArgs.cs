using System;
using Obnevio.QuickFields.ComponentModel;

namespace Obnevio.QuickFields.MetadataUpdater
{
    /// <summary>
    /// Contains information about a conflict resolve interface.
    /// </summary>
    public class ConflictArgs : EventArgs
    {
        private ConflictResolveRequest conflictRequest;
        private ConflictResult conflictResult;
        private UpdateContext conflictContext;
        private object conflictItem;
       
        /// <summary>
        /// Creates a new instance of the <see cref="ConflictArgs"/> class.
        /// </summary>
        /// <param name="request">The <see cref="ConflictResolveRequest"/> used in the conflict.</param>
        /// <param name="context">The <see cref="UpdateContext"/> being used for the current update.</param>
        public ConflictArgs(ConflictResolveRequest request, UpdateContext context)
        {
            // Without an explicit item, the conflict item is the context's item to update.
            this.conflictRequest = request;
            // Result starts as None until a handler sets it.
            this.conflictResult = ConflictResult.None;
            this.conflictContext = context;
            this.conflictItem = context.ItemToUpdate;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="ConflictArgs"/> class.
        /// </summary>
        /// <param name="request">The <see cref="ConflictResolveRequest"/> used in the conflict.</param>
        /// <param name="context">The <see cref="UpdateContext"/> being used for the current update.</param>
        /// <param name="conflictItem">The item to update the resolved conflict with.  This will not alter what
        /// item is actually being updated during a conflict.</param>
        public ConflictArgs(ConflictResolveRequest request, UpdateContext context, object conflictItem)
        {
            this.conflictRequest = request;
            this.conflictResult = ConflictResult.None;
            this.conflictContext = context;
           this. conflictItem = conflictItem;
        }

        /// <summary>
        /// Gets or sets the <see cref="ConflictResult"/> that contains the result of the conflict.
        /// </summary>
        public ConflictResult Result
        {
            get { return conflictResult; }
            set { conflictResult = value; }
        }

        /// <summary>
        /// Gets or sets the item used during the resolution of the conflict.
        /// </summary>
        public object ConflictItem
        {
            get { return conflictItem; }
            set { conflictItem = value; }
        }

        /// <summary>
        /// Gets the <see cref="ConflictResolveRequest"/> used for this conflict.
        /// </summary>
        public ConflictResolveRequest Request
        {
            get { return conflictRequest; }
        }

        /// <summary>
        /// Gets the <see cref="UpdateContext"/> being used for the current update.
        /// </summary>
        public UpdateContext Context
        {
            get { return conflictContext; }
        }
    }
}
