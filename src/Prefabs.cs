/*
 * Loads the external prefab exclusion list as lines from ExcludePrefabs.txt beside the plugin
 * assembly. When only DefaultExcludePrefabs.txt exists, it is renamed to ExcludePrefabs.txt first.
 * Any failure, including neither file existing, logs a warning and returns null.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace soldavex.ValheimMods
{
    internal class Prefabs
    {
        public static List<string> GetExternalExcludes()
        {
            try
            {
                var exPrefabsAssembly = Assembly.GetExecutingAssembly();
                var fi = new FileInfo(exPrefabsAssembly.Location);
                // Backslashes become forward slashes so the appended "/" file names join in one
                // style.
                var path = fi.DirectoryName.Replace('\\', '/');
                var oldPath = path + "/DefaultExcludePrefabs.txt";
                var newPath = path + "/ExcludePrefabs.txt";
                if (!File.Exists(newPath))
                {
                    if (File.Exists(oldPath))
                    {
                        // Runs only while ExcludePrefabs.txt is absent, so later edits to that
                        // file are never overwritten by the default.
                        File.Move(oldPath, newPath);
                    }

                }
                var data = File.ReadAllLines(newPath);
                return data.ToList();

            }
            catch (System.Exception)
            {
                Logging log = Logging.GetLogger();

                log.Warning($"Can't read external prefabs exclude list");
            };
            return null;

        }


    }
}
