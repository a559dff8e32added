/*
 * Empty class; it declares no members and no behaviour.
 */
namespace FenleTra.T4RDock.Data.Repositories
{
    public class WelcomeDataRepository
    {
    }
}
