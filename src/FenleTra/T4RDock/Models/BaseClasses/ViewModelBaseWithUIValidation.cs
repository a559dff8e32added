/*
 * Provides a bindable view-model base that collects UI validation errors in a dictionary keyed by
 * property path, and recomputes HasErrors from the dictionary's count after every add or remove.
 * It also holds its parent control and window, and exposes a Close event that CloseView raises
 * with a result for whoever hosts the view.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;


namespace FenleTra.T4RDock.Models.BaseClasses
{
    public class ViewModelBaseWithUIValidation : BindableBase, IUIValidationErrorSink
    {
        protected Dictionary<string, string> _uiErrors = new Dictionary<string, string>();
        protected bool _hasErrors = false;

        public bool HasErrors
        {
            get { return _hasErrors; }
            set { SetProperty(ref _hasErrors, value, "HasErrors"); }
        }

        public Dictionary<string, string> UiErrors
        {
            get { return _uiErrors; }
            set { SetProperty(ref _uiErrors, value, "UiErrors"); }
        }

        public ContentControl ParentUIControl { get; set; }
        public Window ParentUIWindow { get; set; }
        
        public event System.Action<bool> Close;

        public virtual void ViewLoaded()
        {
        }

        public virtual bool CanClose(object parameter)
        {
            return true;
        }

        public void CloseView(bool result)
        {
            if (Close != null)
                Close(result);
        }

        public virtual void AddUIValidationError(string propertyPath, string errorContent)
        {
            // Indexer assignment overwrites any earlier error for the same path, so repeated
            // errors never throw. For example, adding two errors for the same path leaves a count
            // of 1.
            UiErrors[propertyPath] = errorContent;
            this.HasErrors = _uiErrors?.Count > 0;
        }

        public virtual void RemoveUIValidationError(string propertyPath)
        {
            // Removing a path that has no error changes nothing, but HasErrors is still
            // recomputed.
            UiErrors.Remove(propertyPath);
            this.HasErrors = _uiErrors?.Count > 0;
        }
    }
}
