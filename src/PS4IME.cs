/*
 * Text-input service that always reports hidden and ignores requests without invoking the
 * callback.
 */
using System;

public class PS4IME : IIMEService
{
    bool IIMEService.IsVisible
    {
        get
        {
            return false;
        }
    }

    void IIMEService.ShowTextInput(string defaultText, string keybaordTitle, Action<string> callback)
    {
    }
}
