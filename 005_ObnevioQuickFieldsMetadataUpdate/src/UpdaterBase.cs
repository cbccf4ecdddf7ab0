/*
 * Base class for updaters that work against a shared UpdateContext. A caller first calls
 * Initialize to bind the context and hand the item to OnInitialize. RunUpdate then drives
 * OnStartUpdate, the subclass's OnRunUpdate and OnEndUpdate in that order, and traces then
 * rethrows any exception. Status goes out through the context at progress 0 and 100, and services
 * are fetched from the context by type. Dispose forwards to a virtual Dispose(bool) where
 * subclasses release what they hold.
 */
using Resources = Obnevio.QuickFields.MetadataUpdater.Properties.Resources;
using System;

namespace Obnevio.QuickFields.MetadataUpdater
{
    public abstract class UpdaterBase : IDisposable
    {
        
        private UpdateContext context;
        public UpdateContext Context => this.context;

        /// <summary>
        /// Must run before RunUpdate or GetService, because both go through Context, which stays
        /// null until it is set here.
        /// </summary>
        public void Initialize(UpdateContext context, object itemToUpdate)
        {
            this.context = context;
            this.OnInitialize(itemToUpdate);
        }

        private string name;
        public string Name
        {
            get
            {
                // Computed on first read, and also when a caller has set an empty name. The value
                // comes from AttributeHelper for the runtime type, with the type's short name
                // passed as the second argument.
                if (string.IsNullOrEmpty(this.name))
                {
                    Type updaterType = this.GetType();
                    this.name = Obnevio.AttributeHelper.GetDisplayName(updaterType, updaterType.Name);
                }
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        protected virtual string StartUpdateMessage => Resources.DefaultStartingUpdate;

        protected virtual string EndUpdateMessage => Resources.DefaultEndUpdate;

        public void Dispose()
        {
            this.Dispose(true);
        }

        internal void RunUpdate()
        {
            try
            {
                this.OnStartUpdate();
                this.OnRunUpdate();
                this.OnEndUpdate();
            }
            catch (Exception ex)
            {
                this.Context.WriteTraceMessage(ex.ToString());
                throw;
            }
        }

        protected virtual void OnInitialize(object itemToUpdate)
        {
        }

        protected T GetService<T>() => (T) this.Context.GetService(typeof (T));

        protected abstract void OnRunUpdate();

        protected virtual void OnStartUpdate()
        {
            this.Context.FireStatusEvent(this.StartUpdateMessage, 0);
            this.Context.WriteTraceMessage("Updater Type: {0}", (object) this.GetType().FullName);
        }

        protected virtual void OnEndUpdate()
        {
            this.Context.FireStatusEvent(global::Obnevio.QuickFields.MetadataUpdater.Properties.Resources.DefaultEndUpdate, 100);
        }

        /// <summary>
        /// Returns the pass after the context's current one. Pass1 gives Pass2, Pass2 gives Pass3,
        /// and Pass3 stays Pass3 as the last. Any other value, or a null context, gives Pass1.
        /// </summary>
        protected UpdatePass NextPass()
        {
            if (this.Context == null)
                return UpdatePass.Pass1;
            switch (this.Context.CurrentUpdatePass)
            {
                case UpdatePass.Pass1:
                    return UpdatePass.Pass2;
                case UpdatePass.Pass2:
                    return UpdatePass.Pass3;
                case UpdatePass.Pass3:
                    return UpdatePass.Pass3;
                default:
                    return UpdatePass.Pass1;
            }
        }

        protected virtual void Dispose(bool dispose)
        {
        }
    }
}
