/*
 * Shares a message and an optional screenshot to Twitter or Facebook. The iOS native functions are
 * declared for the statically linked player, while the public methods go through the Android
 * activity: they store the callback on UtilityManager, pick the screenshot path when image bytes
 * are given, and call the activity's IntentShare with a share ID and a flag saying whether a
 * callback was given.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace Solleren {
	public class SocialPost {
		
		/// <summary>
		/// A parameterless delegate type, used both in the native signatures and for the callback
		/// stored on UtilityManager.
		/// </summary>
		public delegate void Callback ();
		
		//---------------------------------------------------------------------
		//  Begin SocialPost_iOS.mm
		//---------------------------------------------------------------------
		[DllImport ("__Internal")]
		private static extern void twitter_ (string message);
		[DllImport ("__Internal")]
		private static extern void twitterCallBack_ (string message, Callback callback);
		
		[DllImport ("__Internal")]
		private static extern void twitterImage_ (string message, byte[] imageBuffer, uint imageBufferLength);
		[DllImport ("__Internal")]
		private static extern void twitterImageCallBack_ (string message, byte[] imageBuffer, uint imageBufferLength, Callback callback);
		
		[DllImport ("__Internal")]
		private static extern void facebook_ (string message, string facebookURL);
		[DllImport ("__Internal")]
		private static extern void facebookCallBack_ (string message, Callback callback,string facebookURL);
		
		[DllImport ("__Internal")]
		private static extern void facebookImage_ (string message, byte[] imageBuffer, uint imageBufferLength,string facebookURL);
		[DllImport ("__Internal")]
		private static extern void facebookImageCallBack_ (string message, byte[] imageBuffer, uint imageBufferLength, Callback callback,string facebookURL);
		//--------------------------------------------------------------------
		//  End SocialPost_iOS.mm
		//--------------------------------------------------------------------


		//--------------------------------------------------------------------
		//  Begin SocialPost_Android.java
		//--------------------------------------------------------------------
		private static AndroidJavaClass unityPlayer = new AndroidJavaClass("com.sof10cream.lib.UnityPlayerCustomActivity");
		/// <summary>
		/// Both Android handles are static field initializers, so they are created when the class
		/// is first used and reused by every share.
		/// </summary>
		private static AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		//---------------------------------------------------------------------
		//  End SocialPost_Android.java
		//---------------------------------------------------------------------

		private const int TWITTER_ID = 0;
		private const int FACEBOOK_ID = 1;

		#region TWITTER
		public static void twitter (string message, byte[] imageByte, Callback callback)
		{
			// コールバック代入
			UtilityManager.instance.AndroidCallBack = callback;

			// ファイルをアップロードしない運用のため
			string imageFilePath = "";
			// 画像を生成していた場合は画像パスを代入
			if (imageByte != null) {
				// The bytes themselves are not passed on; only the path UtilityManager holds for
				// the screenshot file is sent.
				imageFilePath = UtilityManager.instance.ScreenShotFilePath;
			}
			android_share(TWITTER_ID, message, imageFilePath, callback);
		}
		#endregion
		
		#region FACEBOOK
		public static void facebook (string message, byte[] imageByte, Callback callback)
		{
			string url = "http://studyapp.example/k/r";

			// コールバック代入
			UtilityManager.instance.AndroidCallBack = callback;

			// ファイルをアップロードしない運用のため
			string imageFilePath = "";
			// 画像を生成していた場合は画像パスを代入
			if (imageByte != null) {
				imageFilePath = UtilityManager.instance.ScreenShotFilePath;
			}
			android_share(FACEBOOK_ID, url, imageFilePath, callback);
		}
		#endregion

		private static void android_share (int shareId, string message, string imagePath, Callback callback)
		{

			// The last IntentShare argument is false for a null callback and true otherwise; share
			// ID 0 is Twitter and 1 is Facebook.
			if (callback == null) {
				// Intents用
				currentActivity.Call ("IntentShare", shareId, message, imagePath, false);
			} else if (callback != null) {
				currentActivity.Call ("IntentShare", shareId, message, imagePath, true);
			}

		}
	}
}
