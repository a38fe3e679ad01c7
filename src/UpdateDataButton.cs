/*
 * Starts a data update from a button and shows its progress in the button's label. UpdateData
 * allows one fetch at a time, and Update mirrors the connector's status while it runs, then
 * restores the idle label once the fetch has been done for over a second.
 */
using TMPro;
using UnityEngine;

public class UpdateDataButton : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI Text;

    private bool isLoading;
    private bool downloadingAssets;
    private float timeSinceSucccess = 100; //Set to a number bigger than 1 so that it's not hidden at game start

    public void UpdateData()
    {
        if(isLoading)
            return;

        isLoading = true;

        GoogleDataConnector.Instance.GetAllData(() =>
        {
            downloadingAssets = true;
            isLoading = false;
        });
    }

    void Update()
    {
        if(!string.IsNullOrEmpty(GoogleDataConnector.Instance.CurrentStatus))
        {
            if(downloadingAssets)
            {
                Text.text = "Downloading Assets";
            }
            else
            {
                Text.text = GoogleDataConnector.Instance.CurrentStatus;
            }
        }

        if(!isLoading)
        {
            timeSinceSucccess += Time.deltaTime;

            // Only counts while idle, so a finished fetch leaves its last status visible for just
            // over a second.
            if(timeSinceSucccess > 1)
            {
                Text.text = "Update Data";
            }
        }
        else
        {
            //Text should live for at least 1 second
            timeSinceSucccess = 0;
        }
    }
}
