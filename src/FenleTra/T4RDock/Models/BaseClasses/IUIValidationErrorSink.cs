/*
 * Receives UI validation errors keyed by property path; errors are added or removed by that path.
 */
namespace FenleTra.T4RDock.Models.BaseClasses
{
    public interface IUIValidationErrorSink
    {
        void AddUIValidationError(string propertyPath, string errorContent);
        void RemoveUIValidationError(string propertyPath);
    }

}
