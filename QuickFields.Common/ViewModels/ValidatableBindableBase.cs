/*
 * Keeps a per-property list of validation errors behind a lock and reports them through
 * INotifyDataErrorInfo. A derived class supplies PerformValidation; Revalidate runs it outside the
 * lock, stores the result under the property name, and raises ErrorsChanged plus a HasErrors
 * change only when the errors differ or the caller forces it. ClearErrors drops a property's entry
 * and notifies only if it had errors. Events are raised after the lock is released, so handlers
 * can call back into GetErrors or HasErrors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.Prism.Mvvm;
using Obnevio.QuickFields.Interfaces;

namespace Obnevio.QuickFields.ViewModels
{
    /// <summary>
    /// A bindable view model that reports validation errors per property (INotifyDataErrorInfo).
    /// Derived classes validate a property in <see cref="PerformValidation"/>; <see cref="Revalidate"/>
    /// runs it and keeps the errors it returns.
    /// </summary>
    public abstract class ValidatableBindableBase : BindableBase, INotifyDataErrorInfo
    {
        /// <summary>
        /// The key is the property name; a key may hold an empty list, which HasErrors treats as no
        /// errors.
        /// </summary>
        private readonly Dictionary<string, List<IValidationError>> errors = new Dictionary<string, List<IValidationError>>();
        private readonly object sync = new object();

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors
        {
            get
            {
                lock (sync)
                {
                    return errors.Values.Any(list => list.Count > 0);
                }
            }
        }

        /// <returns>The <see cref="IValidationError"/>s of the property (all properties for an empty name).</returns>
        public IEnumerable GetErrors(string propertyName)
        {
            lock (sync)
            {
                if (string.IsNullOrEmpty(propertyName))
                {
                    // Copies under the lock so callers can enumerate while another thread
                    // revalidates.
                    return errors.Values.SelectMany(list => list).ToList();
                }
                List<IValidationError> list;
                return errors.TryGetValue(propertyName, out list) ? list.ToList() : new List<IValidationError>();
            }
        }

        /// <summary>
        /// Validates the property again and keeps the errors found.
        /// </summary>
        /// <param name="raiseAlways">True: ErrorsChanged is raised even when the errors stay the same.</param>
        public void Revalidate(string propertyName, bool raiseAlways)
        {
            Result result = PerformValidation(propertyName);
            // A null result or a null error sequence means the property is valid and stores an
            // empty list.
            List<IValidationError> newErrors = result?.ValidationErrors?.ToList() ?? new List<IValidationError>();
            bool changed;
            lock (sync)
            {
                List<IValidationError> oldErrors;
                errors.TryGetValue(propertyName, out oldErrors);
                // A property never validated compares as an empty list, so a first validation with
                // no errors raises nothing unless raiseAlways is set.
                changed = !SameErrors(oldErrors ?? new List<IValidationError>(), newErrors);
                errors[propertyName] = newErrors;
            }
            if (changed || raiseAlways)
            {
                OnErrorsChanged(propertyName);
            }
        }

        protected abstract Result PerformValidation(string propertyName);

        protected virtual void OnErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            // HasErrors is re-announced with every errors change so bindings on it stay current.
            OnPropertyChanged(nameof(HasErrors));
        }

        protected void ClearErrors(string propertyName)
        {
            bool removed;
            lock (sync)
            {
                List<IValidationError> list;
                removed = errors.TryGetValue(propertyName, out list) && list.Count > 0;
                errors.Remove(propertyName);
            }
            if (removed)
            {
                OnErrorsChanged(propertyName);
            }
        }

        /// <summary>
        /// Compares pairwise by position on code, content, warning flag and source, so the same
        /// errors in a different order count as a change.
        /// </summary>
        private static bool SameErrors(List<IValidationError> a, List<IValidationError> b)
        {
            if (a.Count != b.Count)
            {
                return false;
            }
            for (int i = 0; i < a.Count; i++)
            {
                if (a[i].ErrorCode != b[i].ErrorCode || a[i].ErrorContent != b[i].ErrorContent || a[i].IsWarning != b[i].IsWarning || a[i].Source != b[i].Source)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The errors a validation found (none: valid).
        /// </summary>
        public class Result
        {
            public Result(IEnumerable<IValidationError> validationErrors)
            {
                ValidationErrors = validationErrors;
            }

            public IEnumerable<IValidationError> ValidationErrors { get; private set; }
        }
    }
}
