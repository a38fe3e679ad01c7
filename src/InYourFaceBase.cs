/*
 * Serves as the base for mission event objects. Initialize binds a data record and resets Choices,
 * and the day hooks do nothing here except OnMapUpdate, which reports success at once. The
 * confirmation window prices the next unanswered choice from the data and records each answer
 * through Accept or Refuse, so Choices.Count is always the index of the next choice. Only Id,
 * DayAccepted, IsDone and Choices are written by XmlSerializer, so OnDeserialization must run
 * after loading to restore the data reference.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

public class InYourFaceBase
{
	public InYourFaceBase()
	{
	}

	public string Id { get; set; }

	public virtual string Title
	{
		get
		{
			// Key is the Id plus _TITLE, for example IYF0003_TITLE.
			return TextDatabase.Localize(this.Id + "_TITLE", true);
		}
	}

	[XmlIgnore]
	public InYourFaceData Data
	{
		get
		{
			return this.data;
		}
	}

	[XmlIgnore]
	public string Sender { get; set; }

	[XmlIgnore]
	public string Message { get; set; }

	public int DayAccepted { get; set; }

	public bool IsDone { get; set; }

	[XmlIgnore]
	public List<Employee> CurrentShiftCops { get; set; }

	public List<bool> Choices { get; set; }

	public virtual void Initialize(InYourFaceData data)
	{
		this.data = data;
		this.Id = this.data.Id;
		this.Choices = new List<bool>();
	}

	public virtual void InitializeNewDay()
	{
	}

	public virtual void OnDeserialization()
	{
		this.data = InYourFaceDatabase.Instance[this.Id];
	}

	public virtual void OnSpecialCondition()
	{
	}

	public virtual void OnShiftScreen()
	{
	}

	/// <summary>
	/// The manager adds the mission to its list when the callback gets true and queues a retry on
	/// false; this default reports true immediately.
	/// </summary>
	public virtual void OnMapUpdate(Action<bool> callback = null)
	{
		if (callback != null)
		{
			callback(true);
		}
	}

	public virtual void OnMorningMessage()
	{
	}

	public virtual void OnEndTheDay()
	{
	}

	public virtual void OnConcludeTheDay()
	{
	}

	public virtual void ShowConfirmationWindow(int imageIndex, Action callback = null, bool acceptable = true)
	{
		string comfirmActionText = TextDatabase.Localize(this.Id + "_Yes", true);
		string cancelActionText = TextDatabase.Localize(this.Id + "_No", true);
		int money = 0;
		// Choices.Count indexes the choice being asked: with two answers recorded, data choice 2
		// is priced; once every data choice is answered, money stays 0.
		if (this.data.Choices.Count > this.Choices.Count)
		{
			money = this.data.Choices[this.Choices.Count].MoneyYes;
		}
		// The window is shown -money; a negative MoneyYes is a cost paid on accept, so -50 spends
		// 50, while zero or positive is earned.
		BaseWindowSingleton<ConfirmationWithImageWindow>.Instance.Show(this.Title, this.Sender, this.Message, AssetCategory.InYourFace, InYourFaceDatabase.GetImagePath(this.Id, imageIndex), -money, comfirmActionText, cancelActionText, delegate(bool accepted)
		{
			if (accepted)
			{
				if (callback != null)
				{
					// Runs before the money change and Accept, so it sees Choices without the new
					// answer.
					callback();
				}
				if (money < 0)
				{
					GameManager.State.Jack.SpendMoney(-money);
				}
				else
				{
					GameManager.State.Jack.EarnMoney(money);
				}
				this.Accept();
			}
			else
			{
				this.Refuse();
			}
		}, acceptable);
	}

	public virtual void ShowWindow(string sender, string message, int imageIndex, Action callback = null, string closeText = null, bool shouldGoToBacklog = false)
	{
		MessageItemTypes backlogItem = (!shouldGoToBacklog) ? MessageItemTypes.None : MessageItemTypes.Investigation;
		BaseWindowSingleton<GenericMessageWindow>.Instance.Show(this.Title, sender, message, AssetCategory.InYourFace, InYourFaceDatabase.GetImagePath(this.Id, imageIndex), string.Empty, backlogItem, callback, closeText);
	}

	public virtual void ShowRecieveMoney(string sender, string message, int imageIndex, int money, Action callback = null)
	{
		BaseWindowSingleton<MoneyRecievedWindow>.Instance.Show(this.Title, sender, message, AssetCategory.InYourFace, InYourFaceDatabase.GetImagePath(this.Id, imageIndex), money, string.Empty, callback);
	}

	public virtual void Accept()
	{
		// Set only when this accept is the very first answer; if the first answer was a refusal,
		// DayAccepted is never set here.
		if (this.Choices.Count == 0)
		{
			this.DayAccepted = GameManager.State.Day;
		}
		this.Choices.Add(true);
	}

	public virtual void Refuse()
	{
		this.Choices.Add(false);
	}

	/// <summary>
	/// Rebuilds CurrentShiftCops from the current shift, dropping dead, fired, busy or reserved
	/// cops and any with an investigation action; injured cops are kept.
	/// </summary>
	protected void GetCops()
	{
		this.CurrentShiftCops = new List<Employee>();
		foreach (Employee employee in GameManager.State.Employees.CurrentShift)
		{
			if (!employee.IsDead && !employee.IsFired && !employee.IsOnAMission && !employee.IsReservedForAssult)
			{
				if (employee.InvestigationAction == InvestigationActions.None)
				{
					this.CurrentShiftCops.Add(employee);
				}
			}
		}
	}

	/// <summary>
	/// Unlike GetCops this drops injured cops but does not check IsFired. It returns the shared
	/// availableCops field, which the next call clears, so copy it if it must survive.
	/// </summary>
	protected List<Employee> GetAvailableCops()
	{
		this.availableCops.Clear();
		for (int i = 0; i < GameManager.State.Employees.CurrentShift.Count; i++)
		{
			Employee employee = GameManager.State.Employees.CurrentShift[i];
			if (!employee.IsDead && !employee.Injured && !employee.IsOnAMission && !employee.IsReservedForAssult)
			{
				if (employee.InvestigationAction == InvestigationActions.None)
				{
					this.availableCops.Add(employee);
				}
			}
		}
		return this.availableCops;
	}

	/// <summary>
	/// Scans every employee rather than only the current shift, and builds a new list on each call.
	/// </summary>
	protected List<Employee> GetAllAvailableCops()
	{
		List<Employee> list = new List<Employee>();
		for (int i = 0; i < GameManager.State.Employees.Employees.Count; i++)
		{
			Employee employee = GameManager.State.Employees.Employees[i];
			if (!employee.IsDead && !employee.IsFired)
			{
				if (employee.InvestigationAction == InvestigationActions.None)
				{
					list.Add(employee);
				}
			}
		}
		return list;
	}

	private InYourFaceData data;

	private List<Employee> availableCops = new List<Employee>();
}
