// Stand-in for Prism 4/5: Microsoft.Practices.Prism.ViewModel.ErrorsContainer<T>, the per-property error lists
// behind INotifyDataErrorInfo; it calls back with the property name whenever that property's errors change.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Practices.Prism.ViewModel
{
    public class ErrorsContainer<T>
    {
        private static readonly T[] noErrors = new T[0];
        private readonly Action<string> raiseErrorsChanged;
        private readonly Dictionary<string, List<T>> validationResults = new Dictionary<string, List<T>>();

        public ErrorsContainer(Action<string> raiseErrorsChanged)
        {
            if (raiseErrorsChanged == null)
            {
                throw new ArgumentNullException("raiseErrorsChanged");
            }
            this.raiseErrorsChanged = raiseErrorsChanged;
        }

        public bool HasErrors
        {
            get { return validationResults.Count != 0; }
        }

        public IEnumerable<T> GetErrors(string propertyName)
        {
            string key = propertyName ?? string.Empty;
            List<T> errors;
            if (validationResults.TryGetValue(key, out errors))
            {
                return errors;
            }
            return noErrors;
        }

        public void ClearErrors(string propertyName)
        {
            SetErrors(propertyName, new List<T>());
        }

        public void SetErrors(string propertyName, IEnumerable<T> newValidationResults)
        {
            string key = propertyName ?? string.Empty;
            bool hasCurrent = validationResults.ContainsKey(key);
            bool hasNew = newValidationResults != null && newValidationResults.Any();
            if (hasCurrent || hasNew)
            {
                if (hasNew)
                {
                    validationResults[key] = new List<T>(newValidationResults);
                }
                else
                {
                    validationResults.Remove(key);
                }
                raiseErrorsChanged(key);
            }
        }
    }
}
