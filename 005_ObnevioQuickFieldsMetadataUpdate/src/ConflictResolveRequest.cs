using System;
using Obnevio.ComponentModel;
using Obnevio.Collections;
using Obnevio.QuickFields.ComponentModel;
using Obnevio.QuickFields.MetadataUpdater.UI;
using Obnevio.BatchProcessor;
using System.Drawing;
using Obnevio.BatchProcessor.UI;

namespace Obnevio.QuickFields.MetadataUpdater
{
    /// <summary>
    /// Contains the information for a conflict resolve request.
    /// </summary>
    public sealed class ConflictResolveRequest : PropertyBag, IServiceProvider
    {
        private ConflictButtons buttons;
        private Type conflictInterfaceType;
        private ServiceContainer serviceContainer;
        private string conflictMessage;
        private Image conflictImage;

        /// <summary>
        /// Creates a new instance of the <see cref="ConflictResolveRequest"/> class.
        /// </summary>
        /// <param name="interfaceType">Specifies the user interface component that should be used to resolve the conflict.</param>
        public ConflictResolveRequest(Type interfaceType)
            :this(interfaceType, ConflictButtons.Resolve, null)
        {
           
        }

        /// <summary>
        /// Creates a new instance of the <see cref="ConflictResolveRequest"/> class.
        /// </summary>
        /// <param name="interfaceType">Specifies the user interface component that should be used to resolve the conflict.</param>
        /// <param name="provider">An <see cref="IServiceProvider"/> that contains services useful for the update conflict.</param>
        public ConflictResolveRequest(Type interfaceType, IServiceProvider provider)
            :this(interfaceType, ConflictButtons.Resolve, provider)
        {
        
        }

        /// <summary>
        /// Creates a new instance of the <see cref="ConflictResolveRequest"/> class.
        /// </summary>
        /// <param name="interfaceType">Specifies the user interface component that should be used to resolve the conflict.</param>
        /// <param name="buttons">Specifies the buttons that should be shown in the update conflict interface.</param>
        public ConflictResolveRequest(Type interfaceType, ConflictButtons buttons)
            : this(interfaceType, buttons, null)
        {

        }

        /// <summary>
        /// Creates a new instance of the <see cref="ConflictResolveRequest"/> class.
        /// </summary>
        /// <param name="interfaceType">Specifies the user interface component that should be used to resolve the conflict.</param>
        /// <param name="buttons">Specifies the buttons that should be shown in the conflict interface.</param>
        /// <param name="provider">An <see cref="IServiceProvider"/> that contains services useful for the conflict resolve interface.</param>
        public ConflictResolveRequest(Type interfaceType, ConflictButtons buttons, IServiceProvider provider)
        {
            this.conflictInterfaceType = interfaceType;
            // The container is empty but uses the given provider as parent, so lookups fall
            // through to it; a null provider just means no parent.
            this.serviceContainer = new ServiceContainer(provider);
            this.buttons = buttons;
        }

        /// <summary>
        /// Gets the <see cref="ServiceContainer"/> where addition services can be stored.  This is an empty container but contains
        /// the service provider argument given to the constructor as its parent.
        /// </summary>
        public ServiceContainer Services
        {
            get { return serviceContainer; }
        }

        /// <summary>
        /// Gets or sets the buttons that will be shown in the conflict interface.
        /// </summary>
        public ConflictButtons Buttons
        {
            get { return buttons; }
            set { buttons = value; }
        }

        /// <summary>
        /// Gets or sets the message that will be displayed to the user when there is an update coflict. This will not change how the update
        /// is performed.
        /// </summary>
        public string ConflictMessage
        {
            get { return conflictMessage; }
            set { conflictMessage = value; }
        }

        /// <summary>
        /// Gets or sets the image that will be displayed to the user when there is an update conflict. This will not change how the update 
        /// is performed.
        /// </summary>
        public Image ConflictImage
        {
            get { return conflictImage; }
            set { conflictImage = value; }
        }

        /// <summary>
        /// Gets the interface type of the conflict.
        /// </summary>
        public Type ConflictInterfaceType
        {
            get { return conflictInterfaceType; }
        }

        /// <summary>
        /// Gets the service that matches the specified <paramref name="serviceType"/> that is registered with the <see cref="Services"/>.
        /// </summary>
        /// <param name="serviceType">The <see cref="Type"/> of service to retrieve.</param>
        /// <returns>An <see cref="object"/> of the type specified by the <paramref name="serviceType"/> argument, or null if 
        /// the service could not be found.</returns>
        public object GetService(Type serviceType)
        {
            return serviceContainer.GetService(serviceType);
        }

        /// <summary>
        /// Creates a <see cref="ConflictUIBase"/> from the specified resolve request.
        /// </summary>
        /// <param name="context">Specifies the <see cref="UpdateContext"/> the updated is begin performed with.</param>
        /// <returns>An instance of <see cref="ConflictUIBase"/>.</returns>
        internal ConflictUIBase CreateConflictInterface(UpdateContext context)
        {
            // The interface type must derive from ConflictUIBase and have a public parameterless
            // constructor, or this throws.
            ConflictUIBase conflictInterface = (ConflictUIBase)Activator.CreateInstance(this.conflictInterfaceType);
            // The request itself is the provider, so the UI resolves services through Services and
            // then the constructor's provider.
            conflictInterface.Provider = this;
            conflictInterface.UpdateContext = context;
            conflictInterface.SetButtons(this.buttons);
            conflictInterface.SetPropertyBag(this);

            // Null image or empty message leaves the UI's own default in place.
            if (this.conflictImage != null)
                conflictInterface.ConflictImage = this.conflictImage;
            if (!string.IsNullOrEmpty(this.conflictMessage))
                conflictInterface.ConflictMessage = this.conflictMessage;

            return conflictInterface;
        }
    }
}
