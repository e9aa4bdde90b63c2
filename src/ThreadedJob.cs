/*
 * Runs Execute away from the frame, on a worker thread, then JobFinished back on the frame loop
 * (the start of the next frame after Execute ends), since it touches game objects. A job that
 * fails in Execute logs the error on the frame and does not finish.
 */
using System;
using UnityEngine;

public class ThreadedJob {
    public Action Execute;
    public Action JobFinished;

    public void Start() {
        System.Threading.Tasks.Task.Run(new Action(Run));
    }

    private void Run() {
        try {
            if (Execute != null)
                Execute();
        } catch (Exception exception) {
            Host.Post(delegate { Debug.LogError("ThreadedJob : " + exception); });
            return;
        }

        Host.Post(delegate {
            if (JobFinished != null)
                JobFinished();
        });
    }
}
