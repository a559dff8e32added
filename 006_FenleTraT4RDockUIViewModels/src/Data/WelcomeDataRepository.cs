namespace FenleTra.T4RDock.Data.Repositories
{
    /// <summary>The welcome pages' content.</summary>
    public class WelcomeDataRepository
    {
    }
}
