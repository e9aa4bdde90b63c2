/*
 * A list of tasks as it is saved to, and read from, the request caches (CacheRequestManager,
 * NonLoggedRequestManager) as XML.
 */
using System.Collections.Generic;

public class TaskList {
    public List<Task> tasks = new List<Task>();

    public TaskList() {
    }
}
