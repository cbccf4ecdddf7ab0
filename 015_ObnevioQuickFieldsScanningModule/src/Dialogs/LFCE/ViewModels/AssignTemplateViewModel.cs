/*
 * Holds the template name and the clear-fields flag of an assign-template post-processing action,
 * saved as two child elements of Properties in a PostProcess element. It also keeps Templates, the
 * names offered for selection. These are loaded from the fields service for the current connection
 * at construction, and again whenever SetConnectionEvent supplies a new connection. Loading runs
 * off the calling thread and hands its results to the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using Obnevio.QuickFields.Interfaces;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
  public class AssignTemplateViewModel : ActionBaseViewModel
  {
    #region Private Constants

    private const string PostProcess = "PostProcess";
    private const string Template = "Template";
    private const string ClearFieldsFromPreviousTemplate = "ClearFieldsFromPreviousTemplate";

    #endregion Private Constants

    #region Private Fields

    private readonly IFieldsService fieldsService;
    private readonly IEventAggregator eventAggregator;

    private string connectionID;

    /// <summary>
    /// The same instance is kept for the object's life; LoadTemplates clears and refills it rather
    /// than replacing it.
    /// </summary>
    private ObservableCollection<String> templates = new ObservableCollection<string>();

    #endregion Private Fields

    #region Public Constructors

    public AssignTemplateViewModel(string connectionID, IFieldsService fieldsService, IEventAggregator eventAggregator) : base(ActionType.AssignTemplate)
    {
      this.fieldsService = fieldsService;
      this.connectionID = connectionID;
      this.eventAggregator = eventAggregator;

      this.eventAggregator.GetEvent<SetConnectionEvent>().Subscribe(this.ConnectionUpdated);

      Task.Run(() => this.LoadTemplates());
    }

    #endregion Public Constructors

    #region Public Properties

    public string TemplateName { get; set; }
    public bool ClearExistingFields { get; set; }
    public ObservableCollection<String> Templates { get { return this.templates; } }

    #endregion Public Properties

    #region Public Methods

    public override void Deserialize(XmlReader reader)
    {
      if (reader.ReadToFollowing(Properties) && !reader.IsEmptyElement)
      {
        reader.Read();

        // Children are read by position, not by name: the first is taken as Template and the
        // second as ClearFieldsFromPreviousTemplate, the order in which Serialize writes them.
        this.TemplateName = reader.ReadElementContentAsString();
        this.ClearExistingFields = Connection.Util.ConvertStringToBoolean(reader.ReadElementContentAsString());

        reader.ReadEndElement();
      }
      reader.ReadEndElement();
    }

    public override void Serialize(XmlWriter writer)
    {
      writer.WriteStartElement(PostProcess);
      writer.WriteAttributeString("Type", "AssignTemplateAction");

      writer.WriteStartElement(Properties);
      writer.WriteElementString(Template, this.TemplateName);
      writer.WriteElementString(ClearFieldsFromPreviousTemplate, this.ClearExistingFields.ToString());
      writer.WriteEndElement();

      writer.WriteEndElement();
    }

    #endregion Public Methods

    #region Private Methods

    private void ConnectionUpdated(string connectionID)
    {
      this.connectionID = connectionID;
      Task.Run(() => this.LoadTemplates());
    }

    /// <summary>
    /// Collects names into a local list first; an empty connection ID or any service exception
    /// yields an empty list. The collection is then cleared and refilled through
    /// Application.Current.Dispatcher.Invoke, because it is bound to the UI and this method is
    /// started on a thread-pool thread.
    /// </summary>
    private async void LoadTemplates()
    {
      List<string> templates = new List<string>();

      if (!string.IsNullOrEmpty(this.connectionID))
      {
        try
        {
          var test = await this.fieldsService.GetAllTemplatesAsync(this.connectionID);
          foreach (var t in test)
          {
            templates.Add(t);
          }
        }
        catch (Exception)
        {
          // When the service cannot be reached the list stays empty.
          templates.Clear();
        }
      }

      Application.Current.Dispatcher.Invoke(() =>
      {
        this.Templates.Clear();
        foreach (string template in templates)
        {
          this.Templates.Add(template);
        }
        this.OnPropertyChanged(nameof(this.Templates));
      });
    }

    #endregion Private Methods
  }
}
