/*
 * Text input is never shown, the callback is never invoked, and IsVisible stays false.
 */
using System;
using UnityEngine;

public class XBoxOneIMEService : IIMEService
{
	Boolean IIMEService.IsVisible
	{
		get { return this.visible; }
	}

	void IIMEService.ShowTextInput(String defaultText, String keybaordTitle, Action<String> callback)
	{
	}

	private Boolean visible;
}
