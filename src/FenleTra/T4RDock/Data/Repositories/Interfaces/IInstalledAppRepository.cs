/*
 * Marker interface that adds no members to IAppRepository.
 */
using FenleTra.T4RDock.Data.Interfaces;

namespace FenleTra.T4RDock.Data.Repositories.Interfaces
{
    public interface IInstalledAppRepository : IAppRepository
    {
    }
}
