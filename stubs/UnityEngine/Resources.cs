// Stand-in for UnityEngine.Resources (Unity engine): nothing is loaded from built-in resources, so there is nothing to unload.
namespace UnityEngine
{
    public static class Resources
    {
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }
    }
}
