/*
 * Represents one search condition on a field: a FieldViewModel that adds a comparison operator,
 * its display name, a delete command and the list of operators that fit the field. The operator
 * list is rebuilt from the ConditionOperator enum on every read of AvailableOperators, keeping
 * each operator that IsOperatorSupported accepts for the field's Type and IsMultiValued. Deletion
 * is handed back to the owner through the callback given to the constructor.
 */
using Obnevio;
using Microsoft.Practices.Prism.Commands;
using Obnevio.QuickFields.ScanningModule.Dialogs.LFCE;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
  public class FieldCriteriaViewModel : FieldViewModel
  {
    private ConditionOperator conditionOperator;
    public ConditionOperator Operator
    {
      get {
        return this.conditionOperator;
      }
      set {
        // OperatorName is derived from Operator, so a change to it is raised here as well.
        this.SetProperty(ref this.conditionOperator, value);
        OnPropertyChanged(nameof(OperatorName));
      }
    }

    public System.Windows.Input.ICommand DeleteCommand { get; set; }

    public string OperatorName
    {
      get 
      {
        try
        {
          // If the display-name lookup throws, the enum member name is shown instead.
          return AttributeHelper.GetDisplayName(typeof(ConditionOperator), Operator);
        }
        catch
        {

          return Operator.ToString();
        }
      }
    }

    public Collection<ConditionOperator> AvailableOperators
    {
      get
      {
        // Not cached: a change to Type or IsMultiValued shows on the next read, but no change
        // notification is raised for this property.
        return GetAvailableOperators(Type, IsMultiValued);
      }
    }

    public FieldCriteriaViewModel(string name, ConditionOperator conditionOperator, FieldType fieldType, bool isMultiValued, System.Action<FieldCriteriaViewModel> delete, List<string> listValues = null) : base(name, fieldType, isMultiValued, listValues)
    {
      Operator = conditionOperator;
      // With a null callback DeleteCommand stays null, so no delete action is bound.
      if (delete != null)
      {
        this.DeleteCommand = new DelegateCommand(() =>
        {
          delete.Invoke(this);
        });
      }
    }

    private Collection<ConditionOperator> GetAvailableOperators(FieldType fieldType, bool isMultiValued)
    {
      Collection<string> operatorsValue = new Collection<string>();
      System.Type type = typeof(ConditionOperator);

      Collection<ConditionOperator> conditionOperators = new Collection<ConditionOperator>();
      foreach (ConditionOperator op in System.Enum.GetValues(type))
      {
        if (IsOperatorSupported(op, isMultiValued, fieldType))
        {
          conditionOperators.Add(op);
          operatorsValue.Add(AttributeHelper.GetDisplayName(type, op));
        }
      }
      return conditionOperators;
    }

    private bool IsOperatorSupported(ConditionOperator op, bool multivalued, FieldType fieldType)
    {
      // Comparison and presence operators fit every field type. Text-matching operators need a
      // String or List field, set operators need a multi-valued field, and equality operators need
      // a single-valued one; any other enum member is rejected. Example: a multi-valued String
      // field gets Contains and HasAllValues but not Equal.
      if (op == ConditionOperator.NoValue || op == ConditionOperator.HasValue || op == ConditionOperator.GreaterThanEqual || op == ConditionOperator.LessThanEqual || op == ConditionOperator.HasNoValue || op == ConditionOperator.HasSomeValue || op == ConditionOperator.GreaterThan || op == ConditionOperator.LessThan)
        return true;
      else if (op == ConditionOperator.Contains || op == ConditionOperator.DoesNotContain || op == ConditionOperator.BeginsWith || op == ConditionOperator.EndsWith)
        return fieldType == FieldType.String || fieldType == FieldType.List;
      else if (op == ConditionOperator.HasAllValues || op == ConditionOperator.HasSomeValues || op == ConditionOperator.HasNoneOfValues)
        return multivalued;
      else if (op == ConditionOperator.Equal || op == ConditionOperator.DoesNotEqual || op == ConditionOperator.Is || op == ConditionOperator.IsNot)//no multivalue
        return !multivalued;
      return false;
    }
  }
}
