/*
 * Minimal contract to load and save a single value of type T.
 */
namespace FenleTra.T4RDock.Repositories
{
    public interface IRepository<T>
    {
        T Load();

        void Save(T value);
    }
}
