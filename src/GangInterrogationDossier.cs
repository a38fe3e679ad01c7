/*
 * A medical-dossier window for a gang member, which Show opens and Initialize fills. A fake member
 * gets a single free-text examination field with the regular labelled fields hidden. A real member
 * gets localized headings and their name in upper case. GangInterrogationScreen waits while this
 * window is open before it asks any questions. The context-menu Test builds a gang from the first
 * database entry and shows a member initialized with 1.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using UnityEngine.UI;

public class GangInterrogationDossier : BaseWindowSingleton<GangInterrogationDossier>
{
	[SerializeField]
	TextMeshProUGUI HospitalName;
	[SerializeField]
	TextMeshProUGUI CityName;
	[SerializeField]
	TextMeshProUGUI Title;
	[SerializeField]
	TextMeshProUGUI Patient;
	[SerializeField]
	TextMeshProUGUI Name;
	[SerializeField]
	TextMeshProUGUI MedicalExamination;
	[SerializeField]
	TextMeshProUGUI DoctorText;
	[SerializeField]
	TextMeshProUGUI DoctorName;
	[SerializeField]
	TextMeshProUGUI DoctorRank;

	[SerializeField]
	TextMeshProUGUI CloseButtonText;

	[SerializeField]
	Image DossierBackground;

	[SerializeField]
	TextMeshProUGUI FakeMedicalExamination;

	[SerializeField]
	List<GameObject> RegularMedicalTexts;

	public void Initialize(GangMember gangMember)
	{
		DossierBackground.sprite = gangMember.DossierImage;

		CloseButtonText.text = TextDatabase.Localize("Close");

		// Both groups are toggled before the early return, so moving between fake and real members
		// never leaves the wrong set visible.
		RegularMedicalTexts.ForEach((item) => item.SetActive(!gangMember.IsFakeGangMember));
		FakeMedicalExamination.gameObject.SetActive(gangMember.IsFakeGangMember);

        if (gangMember.IsFakeGangMember)
        {
            FakeMedicalExamination.text = gangMember.MedicalDossier;

            // Fake members stop here, and the hidden regular fields keep whatever text they last
            // had.
            return;
        }

        HospitalName.text = TextDatabase.Localize("RosemaryMedicalCenter");
		CityName.text = TextDatabase.Localize("CityName");
		Title.text = TextDatabase.Localize("ExtractFromTheMedicalHistory");
		Patient.text = TextDatabase.Localize("Patient") + ":";
		Name.text = gangMember.Name.ToUpper();
		MedicalExamination.text = gangMember.MedicalDossier;
		DoctorText.text = TextDatabase.Localize("ExtractIssued") + ":";
		DoctorName.text = TextDatabase.Localize("DoctorName") + ",";
		DoctorRank.text = TextDatabase.Localize("Diagnostician");
	}

	public void Show(GangMember g)
	{
		Open();
		Initialize(g);
	}

	[ContextMenu("Test")]
	void Test()
    {
		var gang = new Gang();
		gang.Initialize(GangDatabase.Instance.Items[0].Id);

		var member = new GangMember();
		member.Initialize(gang, 1);

		Show(member);
	}
}
