/*
 * Runs deferred continuations: each job pairs a completion check with an action, polled once per
 * frame until the check passes or its timeout elapses. Jobs live in a static list. A hidden,
 * scene-persistent GameObject drives the polling from its Update. That object is created when a
 * job is added to an empty list and destroyed once the list empties, so nothing is polled while
 * idle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

class ContinuationManager : MonoBehaviour
{
    private class Job
    {
        public Job( Func<bool> completed, Action continueWith, float timeout )
        {
            Completed = completed;
            ContinueWith = continueWith;
            TimeOut = timeout;
        }

        public Func<bool> Completed { get; private set; }
        public Action ContinueWith { get; private set; }
        public float TimeOut { get; private set; }
        /// <summary>
        /// Seconds accumulated from frame deltas since the job was first polled.
        /// </summary>
        public float Time { get; set; }
    }

    static readonly List<Job> jobs = new List<Job>();

    public static void Add( Func<bool> completed, Action continueWith, float timeOut = float.MaxValue )
    {
        // Called before the add, because RegisterUpdate only creates the driver object while the
        // list is still empty.
        RegisterUpdate();
        jobs.Add( new Job(completed, continueWith, timeOut) );
    }

    /// <summary>
    /// Cancelled jobs still run their continuations, just early. The list is copied and cleared
    /// first, so jobs added by those continuations go into the fresh list and keep the driver
    /// alive.
    /// </summary>
    static public void CancelAllJobs()
    {
        Job[] pending = jobs.ToArray();
        jobs.Clear();
        foreach( Job job in pending )
            job.ContinueWith.Invoke();

        UnregisterUpdate();
    }

    private static void UpdateJobs()
    {
        // Iterates backwards so that RemoveAt does not shift jobs not yet visited. Each
        // continuation runs before its job is removed. The default timeout of float.MaxValue means
        // a job waits until its check passes.
        for( int i=jobs.Count-1; i>=0; --i )
        {
            Job job = jobs[i];
            job.Time += Time.deltaTime;

            if( job.Completed() || job.Time >= job.TimeOut )
            {
                job.ContinueWith();
                jobs.RemoveAt(i);
            }
        }

        // Destroys the driver object once no jobs remain.
        UnregisterUpdate();
    }

    static ContinuationManager instance;

    static private void RegisterUpdate()
    {
        if( jobs.Any() )
            return;
        
        RegisterGameObjectForUpdate();
    }

    static private void UnregisterUpdate()
    {
        if( jobs.Any() )
            return;
        
        UnregisterGameObjectForUpdate();
    }

    static private void RegisterGameObjectForUpdate()
    {
        if( instance != null )
            return;
    
        instance = new GameObject("ContinuationManager").AddComponent<ContinuationManager>();
        GameObject.DontDestroyOnLoad( instance.gameObject );
    }

    static private void UnregisterGameObjectForUpdate()
    {
        if( instance == null )
            return;

        GameObject.Destroy( instance.gameObject );
        instance = null;
    }

    void Update()
    {
        UpdateJobs();
    }
}
