// Stand-in for the Plugin.Connectivity library: answers from the phone's network state.
namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
    }
}
