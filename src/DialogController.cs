/*
 * Shows a freshly taken screenshot inside a dialog: for a SCREEN_SHOT event, Awake starts a
 * coroutine that captures the screen, waits for the file, builds a full-screen sprite and puts it
 * on a nested Image. The texture and sprite it creates are kept so that OnDestroy can free them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;

namespace Solleren {
	public class DialogController : MonoBehaviour {
		private static string screenShotFileName = "screenshot.png";
		private Sprite pictureSprite = null;

		void Awake () {
			if (EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.SCREEN_SHOT) {
				StartCoroutine(TakePicture());
			}
		}
		
		void Start () {
		}
		
		void Update () {
		}

		void OnDestroy () {
			if (pictureSprite != null) {
				Destroy (pictureSprite.texture);
				Destroy (pictureSprite);
			}
		}

		IEnumerator TakePicture () {
			Application.CaptureScreenshot(ScreenShotFileName);
			// Captureが取れるまで抜けない
			while (!File.Exists (Application.persistentDataPath + "/" + ScreenShotFileName)) {
				yield return new WaitForEndOfFrame();
			}
			string screenPath = Application.persistentDataPath + "/" + ScreenShotFileName;
			yield return new WaitForEndOfFrame();
			byte[] readBinary = File.ReadAllBytes (screenPath);
			var texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			texture.LoadImage(readBinary);
			// LoadImage sizes the texture from the decoded file; ReadPixels then copies the
			// current screen into it from the bottom-left corner, and Apply uploads the result.
			texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
			texture.Apply();
			// テクスチャをスプライトに変換
			Sprite newSprite = Sprite.Create(texture, new Rect(0, 0, Screen.width, Screen.height), new Vector2(0, 0));
			pictureSprite = newSprite;
			yield return new WaitForEndOfFrame();
			transform.GetChild (1).GetChild (0).GetChild (0).GetComponent<Image> ().sprite = newSprite;
			yield break;
		}

		/// <summary>
		/// The name is static, so setting it through any instance changes it for all of them.
		/// </summary>
		public string ScreenShotFileName {
			set {
				screenShotFileName = value;
			}
			get {
				return screenShotFileName;
			}
		}

	}
}
