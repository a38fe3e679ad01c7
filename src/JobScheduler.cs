using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts at most two jobs at a time and processes finished jobs strictly in queue order.
/// </summary>
public class JobScheduler : MonoBehaviour
{
	private const int maxRunningJobs = 2;

	private static JobScheduler instance;
	private static List<JobData> jobs = new List<JobData>();

	/// <summary>
	/// Add a job to the scheduler.
	/// </summary>
	/// <param name="job">This job will be started as soon as the scheduler can start it.</param>
	/// <param name="condition">Function that will be checked every frame to see if the job is completed.</param>
	/// <param name="process">This will be run on the next frame after the job is completed.</param>
	public static void Add(Action job, Func<bool> condition, Action process)
	{
		jobs.Add(new JobData(job, condition, process));
		// Each Add replaces the host GameObject with a new one.
		UnregisterUpdate();
		RegisterUpdate();
	}

	public static void UpdateJobs()
	{
		// Only the head job is ever processed, so a finished job waits for every job ahead of it.
		int numRunningJobs = 0;
		for (int i = 0; i < jobs.Count; ++i)
		{
			JobData job = jobs[i];
			// Job has been started - check if work has been completed
			if (job.IsStarted)
			{
				++numRunningJobs;
				
				job.CheckFroCompletion();

				// If the next job in the queue is done, process it and remove from the queue
				if (job.IsCompleted && i == 0)
				{
					job.Process();
					jobs.RemoveAt(i);
					// Stop after removal, since indices have shifted; one job is processed per
					// frame.
					break;
				}
			}
			// Start this job's work if we're not already at the max
			else
			{
				job.Run();
				++numRunningJobs;
			}
			
			// Started jobs, finished or not, count towards the limit, so later jobs wait until
			// fewer than maxRunningJobs are ahead of them.
			if (numRunningJobs >= maxRunningJobs)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Cancel all jobs prematurely without completing or processing them.
	/// </summary>
	public static void CancelAll()
	{
		// Job actions already started are not stopped; their process callbacks simply never run.
		jobs.Clear();
	}

	private static void RegisterUpdate()
	{
		RegisterGameObjectForUpdate();
	}

	private static void UnregisterUpdate()
	{
		UnregisterGameObjectForUpdate();
	}

	private static void RegisterGameObjectForUpdate()
	{
		if (instance != null)
		{
                  return;
         }

		instance = new GameObject("JobScheduler").AddComponent<JobScheduler>();
		// The host survives scene loads so jobs keep updating.
		DontDestroyOnLoad(instance.gameObject);
	}

	private static void UnregisterGameObjectForUpdate()
	{
		if (instance == null)
		{
			return;
		}

		Destroy(instance.gameObject);
		// Destroy is deferred until the end of the frame, so the reference is cleared now to let
		// Register create a fresh host.
		instance = null;
	}

	private void Update()
	{
		UpdateJobs();
	}
}

/// <summary>
/// One queued job: a start action, a completion test polled each frame, and a follow-up.
/// </summary>
public class JobData
{
	private Action job;
	private Func<bool> condition;
	private Action process;
	private float timestamp;

	public JobData(Action job, Func<bool> condition, Action process)
	{
		this.job = job;
		this.condition = condition;
		this.process = process;
	}

	public bool IsStarted { get; private set; }
	/// <summary>
	/// Real time, unaffected by timeScale; 0 before the job starts.
	/// </summary>
	public float ElapsedTime { get { return IsStarted ? Time.realtimeSinceStartup - timestamp : 0f; } }
	public bool IsCompleted { get; private set; }

	public void Run()
	{
		if (IsStarted)
		{
			return;
		}

		timestamp = Time.realtimeSinceStartup;
		IsStarted = true;
		// Marked started before the action runs, so a throwing action is never run again.
		job();
	}

	public void CheckFroCompletion()
	{
		if (!IsStarted || IsCompleted)
		{
			return;
		}

		// Once true it stays true and the condition is no longer polled.
		IsCompleted = condition();
	}

	public void Process()
	{
		if (!IsCompleted)
		{
			return;
		}

		process();
	}
}
