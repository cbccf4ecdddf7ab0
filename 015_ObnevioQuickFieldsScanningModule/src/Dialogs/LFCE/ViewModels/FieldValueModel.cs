/*
 * Holds one editable value of a field together with its type and list choices. For a multi-valued
 * field, every assignment to Value runs ValueEditedCommand, which calls the owner's callback so
 * the owner can keep a blank entry available for new input. The blank flag marks that placeholder
 * and decides whether the entry may be deleted.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System.Collections.Generic;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
  public class FieldValueModel : BindableBase
  {
    private object fieldValue;
    private bool isMultiValueFieldValue;
    private bool isBlankValueForMultivaluedField;
    private List<string> listValues;

    public object Value
    {
      get { return this.fieldValue; }
      set
      {
        SetProperty(ref this.fieldValue, value);
        if (isMultiValueFieldValue)
        {
          this.ValueEditedCommand.Execute();
        }
      }
    }

    public FieldType Type { get; private set; }

    public System.Collections.Generic.List<string> ListValues
    {
      get { return listValues; }
      set { listValues = value; }
    }

    public bool CanBeDeleted
    {
      get
      {
        // The blank placeholder of a multi-valued field cannot be deleted, and neither can any
        // single-valued entry.
        return isMultiValueFieldValue && IsBlankValueForMultivaluedField == false;
      }
    }

    public bool IsBlankValueForMultivaluedField
    {
      get
      {
        return this.isBlankValueForMultivaluedField;
      }
      set
      {
        this.isBlankValueForMultivaluedField = value;

        OnPropertyChanged(nameof(CanBeDeleted));
      }
    }

    public DelegateCommand ValueEditedCommand { get; private set; }

    public FieldValueModel(object value, FieldType type, bool isMultiValueFieldValue, System.Action<FieldValueModel> handleFieldValueChange, List<string> listValues)
    {
      // Value is assigned while the multi-valued flag is still false, so the setter does not run
      // ValueEditedCommand, which is only created at the end.
      this.Value = value;
      this.Type = type;
      this.isMultiValueFieldValue = isMultiValueFieldValue;
      this.ListValues = listValues;
      // A null value marks the entry as blank whether or not the field is multi-valued.
      this.IsBlankValueForMultivaluedField = value == null;
      this.ValueEditedCommand = new DelegateCommand(() =>
      {
        handleFieldValueChange.Invoke(this);
      });
    }
  }
}
