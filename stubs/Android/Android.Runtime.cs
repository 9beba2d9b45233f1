// Stand-in for Mono.Android's resource id manager: the ids in Resource.Designer.cs are final here.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
