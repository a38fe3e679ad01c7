// Stand-in for UnityEngine.UI.Extensions.AccordionElement (Unity UI Extensions): a toggle that opens a section; nothing is animated.
namespace UnityEngine.UI.Extensions
{
    public class AccordionElement : Toggle
    {
    }
}
