/*
 * Holds the fields, and their values, that an assign-fields post-processing action applies, and
 * converts them to and from a PostProcess XML element. Serialize writes Properties/FieldCollection
 * with one Field element per entry. Each Field carries name, type and multi-value attributes plus
 * its FVal values, and Deserialize reads the same layout back into Fields. ChooseFields opens a
 * field picker through ChooseFieldsRequest and rebuilds Fields from the confirmed selection,
 * keeping the values of fields that remain. A SetConnectionEvent replaces the stored connectionID,
 * which ChooseFields needs, and refreshes the list choices of List-type fields from the fields
 * service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels;
using Obnevio.QuickFields.ViewModels;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
  public class AssignFieldsViewModel : ActionBaseViewModel
  {
    #region Private Constants

    private const string PostProcess = "PostProcess";
    private const string FieldCollection = "FieldCollection";
    private const string Field = "Field";
    private const string FieldDataCollection = "FieldDataCollection";
    private const string FVal = "FVal";

    #endregion Private Constants

    #region Private Fields

    private readonly IFieldsService fieldsService;
    private readonly IEventAggregator eventAggregator;

    /// <summary>
    /// Connection used for field lookups; set by the constructor and replaced on every
    /// SetConnectionEvent. ChooseFields does nothing while it is null or empty.
    /// </summary>
    private string connectionID;

    #endregion Private Fields

    #region Public Constructors

    public AssignFieldsViewModel(string connectionID, IFieldsService fieldsService, IEventAggregator eventAggregator) : base(ActionType.AssignFields)
    {
      this.connectionID = connectionID;
      this.fieldsService = fieldsService;
      this.eventAggregator = eventAggregator;

      this.Fields = new ObservableCollection<FieldViewModel>();
      this.ChooseFieldsCommand = new DelegateCommand(ChooseFields);
      this.ChooseFieldsRequest = new InteractionRequest<ChooseFieldsViewModel>();

      this.eventAggregator.GetEvent<SetConnectionEvent>().Subscribe(ConnectionUpdated);
    }

    #endregion Public Constructors

    #region Public Properties

    public DelegateCommand ChooseFieldsCommand { get; private set; }

    public InteractionRequest<ChooseFieldsViewModel> ChooseFieldsRequest { get; private set; }

    /// <summary>
    /// ChooseFields replaces this collection wholesale rather than editing it, so bindings learn of
    /// the change only through the explicit OnPropertyChanged there.
    /// </summary>
    public ObservableCollection<FieldViewModel> Fields { get; private set; }

    #endregion Public Properties

    #region Public Methods

    public override void Deserialize(XmlReader reader)
    {
      // Each level checks IsEmptyElement because an empty element such as an empty FieldCollection
      // has no end tag for ReadEndElement to consume.
      if (reader.ReadToFollowing(Properties) && !reader.IsEmptyElement)
      {
        if (reader.ReadToFollowing(FieldCollection) && !reader.IsEmptyElement)
        {
          // Steps from the FieldCollection start tag to its first child; the loop then runs while
          // the current node is a Field element.
          reader.Read();

          while (reader.Name == Field)
          {
            // Read field attributes
            string fieldName = reader.GetAttribute("FName");
            FieldType fieldType = this.GetFieldType(reader.GetAttribute("FType"));
            bool multiValued = Connection.Util.ConvertStringToBoolean(reader.GetAttribute("MultiValued"));

            // List choices start as null here; UpdateListValues fills them once a connection is
            // set.
            FieldViewModel fieldModel = new FieldViewModel(fieldName, fieldType, multiValued, null);

            // Read field values
            if (reader.ReadToFollowing(FieldDataCollection))
            {
              // An empty FieldDataCollection has no children and no end tag, so a single Read
              // moves past it.
              if (reader.IsEmptyElement)
              {
                reader.Read();
              }
              else
              {
                reader.Read();
                // ReadElementContentAsString consumes each FVal and leaves the reader on the next
                // sibling, so the loop stops at the FieldDataCollection end tag.
                while (reader.Name == FVal)
                {
                  string value = reader.ReadElementContentAsString();
                  // Empty text becomes null, mirroring Serialize, which writes a null value as an
                  // empty FVal; a blank value therefore reloads as null rather than as an empty
                  // string.
                  fieldModel.AddValue(string.IsNullOrEmpty(value) ? (object)null : value, fieldType);
                }
                reader.ReadEndElement();
              }
            }

            this.Fields.Add(fieldModel);
            // Consumes the Field end tag so the loop condition sees either the next Field or the
            // FieldCollection end tag.
            reader.ReadEndElement();
          }
          reader.ReadEndElement();
        }
        else if (reader.IsEmptyElement)
        {
          reader.Read();
        }
        reader.ReadEndElement();
      }
      // Closes the element that encloses Properties, matching the outer PostProcess element that
      // Serialize writes.
      reader.ReadEndElement();
    }

    public override void Serialize(XmlWriter writer)
    {
      writer.WriteStartElement(PostProcess);
      // The Type attribute names the action kind in the saved XML; each action view model writes
      // its own value here.
      writer.WriteAttributeString("Type", "AssignFieldsAction");

      writer.WriteStartElement(Properties);
      writer.WriteStartElement(FieldCollection);

      foreach (FieldViewModel field in this.Fields)
      {
        writer.WriteStartElement(Field);
        writer.WriteAttributeString("FName", field.Name);
        // The type is written by enum name so that GetFieldType can parse it back with
        // Enum.TryParse.
        writer.WriteAttributeString("FType", field.Type.ToString());
        // bool.ToString writes "True" or "False", which Deserialize passes to
        // Connection.Util.ConvertStringToBoolean.
        writer.WriteAttributeString("MultiValued", field.IsMultiValued.ToString());

        writer.WriteStartElement(FieldDataCollection);

        foreach (FieldValueModel value in field.Values)
        {
          writer.WriteElementString(FVal, value.Value == null ? string.Empty : value.Value.ToString());
        }

        writer.WriteEndElement(); // FieldDataCollection
        writer.WriteEndElement(); // Field
      }

      writer.WriteEndElement(); // FieldCollection
      writer.WriteEndElement(); // Properties
      writer.WriteEndElement(); // PostProcess
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Turns the FType attribute text back into a FieldType with Enum.TryParse, which accepts the
    /// enum names that Serialize writes.
    /// </summary>
    private FieldType GetFieldType(string type)
    {
      FieldType fieldType = FieldType.String;
      try
      {
        Enum.TryParse(type, out fieldType);
      }
      catch
      {
      }

      return fieldType;
    }

    private void ChooseFields()
    {
      try
      {
        if (!string.IsNullOrEmpty(this.connectionID))
        {
          // The names of fields already on the action go to the picker as its excluded list, and
          // the picker starts with an empty initial list.
          IEnumerable<string> excludedFields = this.Fields.Select(f => f.Name);
          IEnumerable<string> initialFields = new List<string>();

          ChooseFieldsViewModel viewModel = new ChooseFieldsViewModel(this.fieldsService, this.connectionID, excludedFields, initialFields, true);
          // Runs when the dialog closes; a dialog that is not confirmed, or a null selection,
          // leaves Fields unchanged.
          this.ChooseFieldsRequest.Raise(viewModel, (modifiedViewModel) =>
          {
            if (modifiedViewModel.Confirmed)
            {
              IEnumerable<FieldDefinition> includedFields = modifiedViewModel.IncludedFields;
              if (includedFields != null)
              {
                // The new list follows the picker's order and drops any current field that is not
                // in the selection.
                List<FieldViewModel> updatedFields = new List<FieldViewModel>();

                foreach (FieldDefinition fieldDef in includedFields)
                {
                  FieldType type = FieldViewModel.GetFieldType(fieldDef.Type);
                  FieldViewModel fieldModel = new FieldViewModel(fieldDef.Name, type, fieldDef.IsMultiValued, fieldDef.ListValues.ToList());

                  // See if the field is already assigned to this action
                  FieldViewModel existingField = this.Fields.FirstOrDefault(f => f.Name == fieldDef.Name);
                  // A field matched by name keeps its earlier values, each with its own stored
                  // type; a newly added field starts with one null value.
                  if (existingField != null)
                  {
                    // Assign the previous field values
                    foreach (FieldValueModel val in existingField.Values)
                    {
                      fieldModel.AddValue(val.Value, val.Type);
                    }
                  }
                  else
                  {
                    // Add a single blank value
                    fieldModel.AddValue(null, type);
                  }

                  updatedFields.Add(fieldModel);
                }

                this.Fields = new ObservableCollection<FieldViewModel>(updatedFields);
                // A new collection instance was assigned and the private setter does not notify,
                // so the change must be raised here for bindings to pick it up.
                this.OnPropertyChanged(nameof(this.Fields));
              }
            }
          });
        }
      }
      catch (Exception ex)
      {
        ex.HandleMetadataException();
      }
    }

    /// <summary>
    /// Subscribed to SetConnectionEvent. Because it is async void, it catches its own exceptions
    /// and passes them to HandleMetadataException so a failed lookup does not escape the handler.
    /// </summary>
    private async void ConnectionUpdated(string connectionID)
    {
      this.connectionID = connectionID;
      try
      {
        await this.UpdateListValues();
      }
      catch (Exception ex)
      {
        ex.HandleMetadataException();
      }
    }

    private async Task UpdateListValues()
    {
      // listTypeFields and fieldIndices run in parallel: entry k holds the name and the position
      // in Fields of the k-th List-type field.
      List<string> listTypeFields = new List<string>();
      List<int> fieldIndices = new List<int>();

      int index = 0;
      foreach (var field in this.Fields)
      {
        if (field.Type == FieldType.List)
        {
          listTypeFields.Add(field.Name);
          fieldIndices.Add(index);
        }

        ++index;
      }

      // With no List-type fields, the service is not called.
      if (listTypeFields.Count > 0)
      {
        int i = 0;
        // Definitions are matched to fields by position, so this relies on the service returning
        // one definition per requested name, in the same order. For example, Fields [A:String,
        // B:List, C:List] gives names [B, C] and indices [1, 2], so the first definition sets
        // Fields[1].ListValues and the second sets Fields[2].ListValues.
        var defs = await this.fieldsService.GetFieldDefinitionsAsync(this.connectionID, listTypeFields);
        foreach (FieldDefinition fieldDef in defs)
        {
          this.Fields[fieldIndices[i]].ListValues = fieldDef.ListValues.ToList();

          ++i;
        }
      }
    }

    #endregion Private Methods
  }
}
