/*
 * Builds and describes the editable actions of an action group. `ActionBaseViewModel` is the
 * shared base: it holds the action's `ActionType` and a delete command that the owning group
 * assigns. `CreateAction` turns a type name into the matching derived view model, passing along
 * only the services that type needs. Derived view models can override `Serialize` and
 * `Deserialize` to write and read their own settings as XML.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Interfaces;
using System.Windows.Input;
using System.Xml;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
    public class ActionBaseViewModel : BindableBase
    {
        protected const string Properties = "Properties";

        public ActionType Type { get; set; }

        public ICommand DeleteActionCommand { get; set; }

        public ActionBaseViewModel(ActionType actionType)
        {
            Type = actionType;
        }

        /// <summary>
        /// Matches by substring, so a longer type string that contains a class name, such as a
        /// namespace-qualified name, still matches. The checks run in order and the first match
        /// wins. Returns null when nothing matches, and a null type throws
        /// `NullReferenceException`. `DeleteActionViewModel` is built with no services or
        /// connection.
        /// </summary>
        public static ActionBaseViewModel CreateAction(string type, string connectionID, ITagsService tagsService, IFieldsService fieldsService, IFolderBrowserService folderBrowserService, IEventAggregator eventAggregator)
        {
            if (type.Contains(nameof(AssignTagsAction)))
            {
                return new AssignTagsViewModel(connectionID, tagsService, eventAggregator);
            }
            if (type.Contains(nameof(AssignFieldsAction)))
            {
                return new AssignFieldsViewModel(connectionID, fieldsService, eventAggregator);
            }
            if (type.Contains(nameof(AssignTemplateAction)))
            {
                return new AssignTemplateViewModel(connectionID, fieldsService, eventAggregator);
            }
            if (type.Contains(nameof(MoveAction)))
            {
                return new MoveActionViewModel(connectionID, fieldsService, folderBrowserService, eventAggregator);
            }
            if (type.Contains(nameof(DeleteAction)))
            {
                return new DeleteActionViewModel();
            }
            return null;
        }

        /// <summary>
        /// The base version reads nothing and leaves the reader where it is.
        /// </summary>
        public virtual void Deserialize(XmlReader reader)
        {
        }

        public virtual void Serialize(XmlWriter writer)
        {
        }
    }
}
