/*
 * Holds one static text-input service and forwards requests to it, a new registration replacing
 * the old. With none registered, the dialog reads as hidden and ShowTextInput only logs a warning.
 */
using System;
using UnityEngine;

public class IMEManager
{
    static IIMEService service;

    public static bool IsIMEDialogVisible 
    {
        get { return service != null && service.IsVisible;}
    }

    public static void RegisterService(IIMEService ime)
    {
        service = ime;
    }

    public static void ShowTextInput(string currentText, string keybaordTitle, Action<string> callback)
    {
        if (service == null)
        {
            Debug.LogWarning("No IME service registered");
            return;
        }

        service.ShowTextInput(currentText, keybaordTitle, callback);
    }

}
