/*
 * Runs Execute away from the frame, on a worker thread, then JobFinished back on the frame loop
 * (through the main thread's synchronization context, as Unity's), since it touches game objects.
 * A job that fails in Execute logs the error on the frame and does not finish.
 */
using System;
using System.Threading;
using UnityEngine;

public class ThreadedJob {
    public Action Execute;
    public Action JobFinished;

    public void Start() {
        SynchronizationContext mainThreadContext = SynchronizationContext.Current;
        System.Threading.Tasks.Task.Run(delegate {
            try {
                if (Execute != null)
                    Execute();
            } catch (Exception exception) {
                mainThreadContext.Post(delegate { Debug.LogError("ThreadedJob : " + exception); }, null);
                return;
            }

            mainThreadContext.Post(delegate {
                if (JobFinished != null)
                    JobFinished();
            }, null);
        });
    }
}
