/*
 * Stand-in for the Android activity that SocialPost opens (UnityPlayerCustomActivity): its
 * IntentShare prints the share and, when a callback is asked for, answers as the activity does,
 * with UnitySendMessage to the UtilityManager object's CallBackAndroid.
 */
namespace UnityEngine
{
	internal sealed class ShareActivity : AndroidJavaObject
	{
		public override void Call(string methodName, params object[] args)
		{
			if (methodName != "IntentShare") return;
			string app = (int)args[0] == 0 ? "Twitter" : "Facebook";
			bool callback = (bool)args[3];
			Debug.Log("[share] " + app + " \"" + args[1] + "\" image=" + args[2] + (callback ? " (callback)" : ""));
			if (callback) Host.UnitySendMessage("UtilityManager", "CallBackAndroid", "");
		}
	}
}
