/*
 * Keeps one lazily created instance that saves, loads and deletes the pending request list as an
 * XML file at PATH_CACHE_REQUESTS through FileManager.
 */
using System.IO;
using System.Xml.Serialization;

public class CacheRequestManager {
    private static readonly object locker = new object();
    private static volatile CacheRequestManager instance;

    private CacheRequestManager() {}

    public static CacheRequestManager Instance {
        get {
            // Double-checked locking: the volatile field and the second check under the lock make
            // sure only one instance is ever built.
            if (instance == null) {
                lock(locker) {
                    if (instance == null) instance = new CacheRequestManager();
                }
            }
            return instance;
        }
    }

    public void EraseCacheRequest() {
        // File.Delete raises no error when the file is already absent.
        File.Delete(ConstantPath.PATH_CACHE_REQUESTS);
    }

    public TaskList GetCacheRequests() {
        return FileManager.DeserializeData<TaskList>(ConstantPath.PATH_CACHE_REQUESTS);
    }

    public void SetCacheRequests(TaskList taskList) {
        FileManager.SerializeData<TaskList>(taskList, ConstantPath.PATH_CACHE_REQUESTS);
    }

}
