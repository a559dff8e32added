/*
 * Contract for registering one app described by SmartRevitAppBase.
 */
using FenleTra.Dock.Api.Model.Apps;

namespace FenleTra.Dock.Api.Interfaces
{
    public interface IRegisterApp
    {
        void RegisterApp(SmartRevitAppBase app);
    }
}
