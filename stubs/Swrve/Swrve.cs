// Stand-in for the Swrve analytics SDK and the framework's launcher for it: the SDK counts as set up
// and keeps count of the times its queued events were sent.
public class SwrveComponent
{
	public class SwrveSDK
	{
		public int queuedEventsSent;

		public void SendQueuedEvents() => queuedEventsSent++;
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
