/*
 * Wraps one step of a text quest tied to a Crime, loading the step's data, image and three options
 * A to C. Run shows the window; each choice records the cop and applies the option. It then
 * returns the follow-up step if the option names one, or otherwise writes the option's result and
 * report text into the crime and returns null.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextQuest
{
    private Crime crime;
    private TextQuestData data;

    public TextQuest(Crime crime, string id = null)
    {
        this.crime = crime;
        if (id == null) {
            // Without an id, the initial step comes from the four characters of the crime Id
            // starting at index 5, so that Id must be at least 9 characters long.
            id = "QUEST" + crime.Id.Substring(5, 4) + "_INITIAL";
        }
        data = TextQuestDatabase.Instance[id];
        Image = TextQuestDatabase.GetQuestImage(data.ImageId);
        Options = new TextQuestOption[] {
            new TextQuestOption(this, this.data.OptionA, TextQuestOptions.A),
            new TextQuestOption(this, this.data.OptionB, TextQuestOptions.B),
            new TextQuestOption(this, this.data.OptionC, TextQuestOptions.C)
        };
    }

    public string Id => data.Id;
    public string Title => crime.Title;
    public Location Location => crime.Location;
    public string Description => TextDatabase.Localize(Id + "_DESC", true);
    public Sprite Image { get; private set; }
    public TextQuestOption[] Options { get; private set; }
    public List<Employee> Cops => crime.Cops;
    public bool HasSniper => crime.HasSniper;
    public Employee LastUsedCop { get; private set; }

    public void Run(System.Action callback)
    {
        BaseWindowSingleton<TextQuestWindow>.Instance.Show(this,
            (Employee cop, TextQuestOption option) => {
                LastUsedCop = cop;
                option.Choose(cop);
                if (!string.IsNullOrEmpty(option.ResultQuestId)) {
                    // The follow-up step shares this crime, so its final choice writes into the
                    // same result.
                    TextQuest textQuest = new TextQuest(crime, option.ResultQuestId);
                    return textQuest;
                }
                crime.Result.Result = option.Result;
                crime.Result.ReportText = option.ResultText;
                return null;
            }, callback
        );
    }
}
