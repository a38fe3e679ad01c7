// Stand-in for Rewired.IControllerTemplate (Rewired input plug-in): a controller layout template; the game only derives from it.
namespace Rewired
{
    public interface IControllerTemplate
    {
    }
}
