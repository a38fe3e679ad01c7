/// <summary>
/// A focus group that has focus only while ShouldGetFocus is set and WindowManager reports no
/// window closing or opening. InitializePriority maps each WindowsLayers value to the
/// UIElementPriority member of the same name, and a layer not listed leaves Priority unchanged.
/// Priority has no setter outside this class, so it changes only through that call.
/// </summary>
public class PriorityFocusGroup : UIFocusGroup
{
	public override bool HasFocus => ShouldGetFocus && WindowManager.LastWindowClosing == null && WindowManager.NewWindowOpening == null;

	public bool ShouldGetFocus { get; set; }

	public virtual UIElementPriority Priority { get; private set; }

	public void InitializePriority(WindowsLayers layer)
	{
		switch (layer)
		{
		case WindowsLayers.None:
			Priority = UIElementPriority.None;
			break;
		case WindowsLayers.Map:
			Priority = UIElementPriority.Map;
			break;
		case WindowsLayers.Dispatch:
			Priority = UIElementPriority.Dispatch;
			break;
		case WindowsLayers.Default:
			Priority = UIElementPriority.Default;
			break;
		case WindowsLayers.Affairs:
			Priority = UIElementPriority.Affairs;
			break;
		case WindowsLayers.Top:
			Priority = UIElementPriority.Top;
			break;
		case WindowsLayers.Overlay:
			Priority = UIElementPriority.Overlay;
			break;
		case WindowsLayers.OverlayTop:
			Priority = UIElementPriority.OverlayTop;
			break;
		case WindowsLayers.ExtraLayer:
			Priority = UIElementPriority.ExtraLayer;
			break;
		}
	}
}
