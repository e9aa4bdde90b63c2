/*
 * The queued runner of the requests, on the "TaskManager" GameObject that RequestManager finds or
 * creates. Tasks wait in RequestQueue and are sent one at a time, in order, through the
 * AsyncHttpRequest component it adds beside it; AsyncHttpRequest removes each task when its reply
 * (or time out) is in, and the next one starts. The object outlives scene loads so no reply is lost.
 */
using UnityEngine;

public class TaskManager : MonoBehaviour {
    private AsyncHttpRequest asyncHttpRequest;
    private Task currentTask;

    void Awake() {
        DontDestroyOnLoad(gameObject);

        asyncHttpRequest = gameObject.AddComponent<AsyncHttpRequest>();
    }

    void Update() {
        ExecuteNextTask();
    }

    public void AddTaskToExecute(Task task) {
        RequestQueue.Instance.AddTask(task);
        ExecuteNextTask();
    }

    public void RemoveTask(Task task) {
        RequestQueue.Instance.RemoveTask(task);

        if (task == currentTask)
            currentTask = null;
    }

    private void ExecuteNextTask() {
        if (currentTask != null || !RequestQueue.Instance.HaveTask() || !gameObject.activeInHierarchy)
            return;

        currentTask = RequestQueue.Instance.GetFirstTask();
        currentTask.SetState(ConstantRequest.STATE_SEND);
        asyncHttpRequest.StartCoroutine(asyncHttpRequest.ExecuteAsyncHttpRequest(currentTask, this));
    }
}
