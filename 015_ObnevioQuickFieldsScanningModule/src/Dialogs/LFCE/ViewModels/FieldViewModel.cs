/*
 * Models a named field with its type and one or more FieldValueModel entries. AddValue wires each
 * entry to OnFieldValueChanged. For a multi-valued field, that callback appends a new blank entry
 * whenever an edit leaves none, so the user always has an empty slot to type into. Each entry
 * added to Values has its PropertyChanged forwarded as a change of Value, which shows the first
 * entry as text. A ListValues assignment is copied onto the existing entries.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
  public class FieldViewModel : BindableBase
  {
    private List<string> listValues;

    public string Name { get; set; }
    public ObservableCollection<FieldValueModel> Values { get; private set; }

    public List<string> ListValues
    {
      get
      {
        return this.listValues;
      }
      set
      {
        // During construction Values is still null, so the loop is skipped; entries added later
        // receive the list through AddValue.
        this.listValues = value;
        if (Values != null)
        {
          foreach (FieldValueModel fvm in Values)
          {
            fvm.ListValues = value;
          }
        }
      }
    }

    /// <summary>
    /// Returns the first of the Field Values. Returns null if the collection is null, empty, or if the item referenced is null. 
    /// </summary>
    /// <remarks>
    /// Use this whenever you need toretrieve the field Value
    /// appropriately when referring to each QuickFields Field.
    /// </remarks>
    public string Value
    {
      get
      {
        // Only the first entry counts; the other values of a multi-valued field are not included
        // in this text.
        if (Values != null && Values.Count > 0 && Values[0].Value != null)
          return Values[0].Value.ToString();
        return null;
      }
    }

    public FieldType Type { get; set; }
    
    public bool IsMultiValued { get; set; }

    public DelegateCommand<FieldValueModel> DeleteValueCommand { get; private set; }

    public FieldViewModel(string fieldName, FieldType fieldType, bool isMultiValued, List<string> listValues = null)
    {
      this.Name = fieldName;
      this.Type = fieldType;
      this.IsMultiValued = isMultiValued;
      this.ListValues = listValues;
      this.DeleteValueCommand = new DelegateCommand<FieldValueModel>(DeleteValue);

      this.Values = new ObservableCollection<FieldValueModel>();
      this.Values.CollectionChanged += Values_CollectionChanged;
    }

    public void AddValue(object value, FieldType type)
    {
      // A null value produces an entry already flagged as blank.
      this.Values.Add(new FieldValueModel(value, type, this.IsMultiValued, OnFieldValueChanged, ListValues));
    }

    public static FieldType GetFieldType(Configuration.FieldType fieldType)
    {
      // Any configuration type without a case falls back to String; Number maps to Numeric.
      FieldType fType = FieldType.String;
      switch (fieldType)
      {
        case Configuration.FieldType.Date:
          fType = FieldType.Date;
          break;
        case Configuration.FieldType.DateTime:
          fType = FieldType.DateTime;
          break;
        case Configuration.FieldType.List:
          fType = FieldType.List;
          break;
        case Configuration.FieldType.Long:
          fType = FieldType.Long;
          break;
        case Configuration.FieldType.Number:
          fType = FieldType.Numeric;
          break;
        case Configuration.FieldType.Short:
          fType = FieldType.Short;
          break;
        case Configuration.FieldType.String:
          fType = FieldType.String;
          break;
        case Configuration.FieldType.Time:
          fType = FieldType.Time;
          break;
      }

      return fType;
    }

    private void Values_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
      {
        // Only additions are handled; each new entry's property changes are forwarded as a change
        // of Value.
        foreach (FieldValueModel newFieldValue in e.NewItems)
        {
          newFieldValue.PropertyChanged +=FieldViewModel_PropertyChanged;
          RefreshCanBeDeleted();
        }
      }
    }

    private void FieldViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      this.OnPropertyChanged(nameof(Value));
    }

    private void DeleteValue(FieldValueModel fieldValue)
    {
      this.Values.Remove(fieldValue);
      RefreshCanBeDeleted();
    }

    private void RefreshCanBeDeleted()
    {
      // Raises changes of Value and Values on this field; the entries raise their own CanBeDeleted
      // when their blank flag changes.
      OnPropertyChanged(nameof(Value));
      OnPropertyChanged(nameof(Values));
    }
    private void OnFieldValueChanged(FieldValueModel fieldValueModel)
    {
      EnsureBlankValue(fieldValueModel);
    }

    /// <summary>
    /// Ensure that the Value list always has at least one more value so that the user can edit it.  
    /// </summary>
    private void EnsureBlankValue(FieldValueModel fieldValue)
    {
      // Trace: with entries [A, blank], typing B into the blank entry clears its flag, the loop
      // finds no other blank, and a new null entry flagged blank is appended, giving [A, B,
      // blank]. Editing A leaves the existing blank in place. Single-valued fields are left
      // untouched.
      if (IsMultiValued)
      {
        if (fieldValue.IsBlankValueForMultivaluedField)
        {
          fieldValue.IsBlankValueForMultivaluedField = false;
        }

        bool existsBlank = false;
        foreach (FieldValueModel field in Values)
        {
          if (field.IsBlankValueForMultivaluedField)
          {
            existsBlank = true;
            break;
          }
        }

        if (!existsBlank)
        {
          // Creating this entry does not call this method again, because the entry's multi-valued
          // flag is not yet set when its constructor assigns Value.
          var v = new FieldValueModel(null, this.Type, IsMultiValued, OnFieldValueChanged, ListValues);
          v.IsBlankValueForMultivaluedField = true;

          this.Values.Add(v);
        }
      }
    }
  }
}
