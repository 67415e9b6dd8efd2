// Stand-in for the Swrve analytics SDK and the framework's launcher for it: the SDK counts as set up;
// there is no analytics server to send its queued events to.
public class SwrveComponent
{
	public class SwrveSDK
	{
		public void SendQueuedEvents()
		{
		}
	}

	public static readonly SwrveComponent Instance = new SwrveComponent();
	public readonly SwrveSDK SDK = new SwrveSDK();
}

namespace Five.Module.Launcher
{
	public static class SwrveLauncher
	{
		public static bool IsSDKInitialized = true;
	}
}
