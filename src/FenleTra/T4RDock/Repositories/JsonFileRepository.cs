/*
 * Stores one T as JSON in a file named after the type, such as DockLoadingSettings.json, with the
 * path resolved through ApplicationDataUtils. Load returns a fresh T from the new() constraint
 * when the file is absent. Save overwrites the whole file.
 */
using FenleTra.T4RDock.Services.Utils;
using Newtonsoft.Json;
using System.IO;

namespace FenleTra.T4RDock.Repositories
{
    public class JsonFileRepository<T> : IRepository<T> where T : new()
    {
        private string FilePath
        {
            // The path is recomputed on every Load and Save.
            get { return ApplicationDataUtils.GetFileFullPath(typeof(T).Name + ".json", FileExistsAction.None); }
        }

        public T Load()
        {
            return File.Exists(FilePath) ? JsonDeserializer<T>.DeserializeJsonFromPath(FilePath) : new T();
        }

        public void Save(T value)
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(value));
        }
    }
}
