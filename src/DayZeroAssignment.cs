/*
 * Scripted first call that chains story scenes, a fake investigation and a carwash assault, saving
 * progress between stages. Each stage runs inside the callback of the one before, so the order is
 * fixed: arrival scenes, then ShowInvestigation, then ShowAssault. ShowAssault loads the DayStart
 * level, calls the given callback and ends the day.
 */
using UnityEngine;

public class DayZeroAssignment : Assignment
{
	private const string TitleFormat = "{0} ({1})";

	/// <summary>
	/// Set while officers are on the way and cleared when they arrive.
	/// </summary>
	public static DayZeroAssignment Instance { get; private set; }

	public DayZeroAssignment()
	{
		Location = new Location("LOCATION0057");
		Time = 0f;
	}

	public string CrimeType => "5-62";

	public override string Title => string.Format(TitleFormat, TextDatabase.Localize(CrimeType), CrimeType);

	public override string Description => TextDatabase.Localize("DayZeroCrimeDescription");

	public override Color Color => GameParametersDatabase.Instance.CrimeColors[2];

	public override Color TextColor => GameParametersDatabase.Instance.CrimeTextColors[2];

	public int Professionalism => 600;

	protected override void OnOfficersSent()
	{
		Instance = this;
	}

	protected override void OnOfficersArrived()
	{
		Instance = null;
		StorySceneVideoPlayer.Show("S05", () =>
		{
			StorySceneObjectPlayer.Show("S05B", () =>
			{
				StorySceneObjectPlayer.Show("S06-1", () =>
				{
					// The progress flag is set before saving, so the saved game records that this
					// stage was reached.
					GameManager.GameSave.DayZero.ReachedInvestigation = true;

					GameLevelManager.SaveGame(true, false, () =>
					{
						ShowInvestigation(FinishCall);
					});
				});
			});
		});
	}

	/// <summary>
	/// Public and static, so it can run with any callback and without an instance; the arrival path
	/// passes FinishCall.
	/// </summary>
	public static void ShowInvestigation(System.Action callback)
	{
		CustomCursor.IsVisible = true;
		BaseWindowSingleton<InvestigationScreen>.Instance.ShowFakeInvestigation("INV0011", () =>
		{
			StorySceneObjectPlayer.Show("S06-2", () =>
			{
				StorySceneObjectPlayer.Show("S07", () =>
				{
					GameManager.GameSave.DayZero.ReachedAssault = true;

					GameLevelManager.SaveGame(true, false, () =>
					{
						ShowAssault(callback);
					});
				});
			});
		});
	}

	public static void ShowAssault(System.Action callback)
	{
		CustomCursor.IsVisible = true;
		BaseWindowSingleton<AssaultScreen>.Instance.Show(Assault.CreateCarwashAssault(), () =>
		{
			StorySceneObjectPlayer.Show("S08", () =>
			{
				StorySceneObjectPlayer.Show("S09", () =>
				{
					GameManager.State.Employees.ClearTodayOnlyCops();

					GameLevelManager.LoadLevel("DayStart", true, () =>
					{
						callback();

						GameManager.EndTheDay();
					});
				});
			});
		});
	}
}
