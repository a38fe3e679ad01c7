// Stand-in for Rewired.IControllerTemplateAxis (Rewired input plug-in): one axis of a controller template; the game only names the type.
namespace Rewired
{
    public interface IControllerTemplateAxis
    {
    }
}
