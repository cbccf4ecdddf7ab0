/*
 * Loads the published sessions (when asked) and document classes into one sorted list. The view
 * binds to that list through Items, while ItemsLoaded reports loading progress and errors. The
 * load starts in the constructor; when it succeeds, SetItems copies the results into Items and
 * preselects the item whose name matches the one passed in. Title, Content, Confirmed and
 * Instructions serve the confirmation dialog that shows this view model, and SetProperty raises a
 * change notice only when a value differs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Mvvm;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Interfaces;
using Rest = Obnevio.QuickFields.Connection.Models.Rest;

namespace Obnevio.QuickFields.ViewModels
{
    /// <summary>
    /// Lets the user pick one document class (and, with includeSessions, one session) published on
    /// the Quick Fields server. The item named currentItemName is selected at first; once confirmed,
    /// ConfigurationItem is the one picked.
    /// </summary>
    public class ChooseDocumentClassesViewModel : BindableBase, IConfirmation
    {
        private readonly string currentItemName;
        private string title;
        private object content;
        private string instructions;
        private bool confirmed;
        private ConfigurationItem configurationItem;

        public ChooseDocumentClassesViewModel(IProcessConfigurationService configurationService, string currentItemName, bool includeSessions)
        {
            this.currentItemName = currentItemName;
            Items = new ObservableCollection<ConfigurationItem>();
            // LoadItemsAsync runs synchronously up to its first await, so the request starts here.
            ItemsLoaded = new BindableTask<IList<ConfigurationItem>>(LoadItemsAsync(configurationService, includeSessions));
            ItemsLoaded.PropertyChanged += (s, e) =>
            {
                // BindableTask announces this property only on success. A faulted or cancelled
                // load leaves Items empty, and ItemsLoaded carries the error.
                if (e.PropertyName == nameof(BindableTask<object>.IsSuccessfullyCompleted))
                {
                    SetItems(ItemsLoaded.Result);
                }
            };
            // An already completed task raises no notices, so its result is used at once.
            if (ItemsLoaded.IsSuccessfullyCompleted)
            {
                SetItems(ItemsLoaded.Result);
            }
        }

        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        public object Content
        {
            get { return content; }
            set { SetProperty(ref content, value); }
        }

        public string Instructions
        {
            get { return instructions; }
            set { SetProperty(ref instructions, value); }
        }

        public bool Confirmed
        {
            get { return confirmed; }
            set { SetProperty(ref confirmed, value); }
        }

        public BindableTask<IList<ConfigurationItem>> ItemsLoaded { get; private set; }

        public ObservableCollection<ConfigurationItem> Items { get; private set; }

        public ConfigurationItem ConfigurationItem
        {
            get { return configurationItem; }
            set { SetProperty(ref configurationItem, value); }
        }

        private void SetItems(IEnumerable<ConfigurationItem> items)
        {
            Items.Clear();
            foreach (ConfigurationItem item in items)
            {
                Items.Add(item);
            }
            // The name match is exact and case sensitive; with no match, the selection is null.
            ConfigurationItem = Items.FirstOrDefault(i => i.Name == currentItemName);
        }

        private static async Task<IList<ConfigurationItem>> LoadItemsAsync(IProcessConfigurationService configurationService, bool includeSessions)
        {
            var items = new List<ConfigurationItem>();
            if (includeSessions)
            {
                // Sessions are fetched before the connector is made, and a failure in either call
                // faults the whole load.
                foreach (Rest.Session session in await configurationService.GetSessionsAsync())
                {
                    // Sessions get a null description, while document classes keep their own.
                    items.Add(ToItem(session, null, ConfigurationType.Session));
                }
            }
            HttpConnector connector = configurationService.CreateConnector();
            foreach (Rest.DocumentClass documentClass in await connector.GetDocumentClassesAsync())
            {
                items.Add(ToItem(documentClass, documentClass.Description, ConfigurationType.DocumentClass));
            }
            // Sorts first by the enum order of ConfigurationType, then by name ignoring case, so
            // each type forms its own alphabetical block.
            return items.OrderBy(i => i.ConfigurationType).ThenBy(i => i.Name, StringComparer.CurrentCultureIgnoreCase).ToList();
        }

        private static ConfigurationItem ToItem(Rest.RestNamedItem item, string description, ConfigurationType type)
        {
            // The id is stored as text, and a missing Uri gives a null link.
            return new ConfigurationItem(item.Name, description, item.Id.ToString(), type, item.Uri?.HypermediaLink, item.ModificationDate);
        }
    }
}
