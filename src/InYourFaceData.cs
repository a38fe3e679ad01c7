/*
 * Holds one sheet row for an event with a day, a time, money amounts and a chain of up to five
 * yes/no choices. Each IYFChoice records, for each answer, which choice follows and a money value.
 * Loading stops at the first choice whose answers both lead to End.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class InYourFaceData : BaseData
{
	[Serializable]
	public class IYFChoice
	{
		public int Index;

		public IYFChoices ChoiceYes;

		public int MoneyYes;

		public IYFChoices ChoiceNo;

		public int MoneyNo;

		/// <summary>
		/// Columns are numbered by the 1-based index; index 2 reads yes_choice2, yes_money2,
		/// no_choice2 and no_money2.
		/// </summary>
		public void LoadFromJson(LitJson.JsonData data, int index)
		{
			Index = index;
			data.TryGetEnum("yes_choice" + index, out ChoiceYes);
			data.TryGetValue("yes_money" + index, out MoneyYes);
			data.TryGetEnum("no_choice" + index, out ChoiceNo);
			data.TryGetValue("no_money" + index, out MoneyNo);
		}
	}

	/// <summary>
	/// End has value 0 and marks where the chain stops.
	/// </summary>
	public enum IYFChoices
	{
		End,
		Choice1,
		Choice2,
		Choice3,
		Choice4,
		Choice5
	}

	public int Day;

	public float Time;

	public int Money;

	public int Reward;

	/// <summary>
	/// LoadFromJson appends to this list without clearing it.
	/// </summary>
	public List<InYourFaceData.IYFChoice> Choices = new List<InYourFaceData.IYFChoice>();

	protected override void LoadFromJson(LitJson.JsonData data)
	{
		data.TryGetValue("day", out Day);
		TryParseTime(data, "time", out Time);
		data.TryGetValue("money", out Money);
		data.TryGetValue("reward", out Reward);

		int maxChoices = 5;
		// The terminating choice is still added. If choice 3 is the first with End on both
		// answers, Choices holds 3 entries; if no choice terminates, all 5 are read.
		for (int i = 1; i <= maxChoices; i++)
		{
			InYourFaceData.IYFChoice iYFChoice = new InYourFaceData.IYFChoice();
			iYFChoice.LoadFromJson(data, i);
			Choices.Add(iYFChoice);
			if (iYFChoice.ChoiceYes == IYFChoices.End && iYFChoice.ChoiceNo == IYFChoices.End)
			{
				break;
			}
		}
	}
}
