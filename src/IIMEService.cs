/*
 * Contract for a text input prompt that reports whether it is visible and returns the entered text
 * through a callback.
 */
using System;

public interface IIMEService
{
    bool IsVisible { get; }

    void ShowTextInput(string defaultText, string keybaordTitle, Action<string> callback);
}
