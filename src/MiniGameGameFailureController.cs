/*
 * Builds the failure screen for the current mini game's university. Awake fills the character
 * image, eye, anger overlay, university name, stage label and failure message from store and
 * player data keyed by the mini game's Tag, places the character relative to the screen size, and
 * mutes the music. Start waits for the end of the first frame, then plays the shake animation. The
 * share buttons run Share on GameManager, which hides child 7 while the screenshot is taken and
 * shows it again after posting. The close button hands control back to MiniGameManager with the
 * result event.
 */
using UnityEngine;
using System.Collections;

namespace Solleren
{
	using UnityEngine.UI;

	public class MiniGameGameFailureController : MonoBehaviour
	{
		public GameObject CharacterObj;
		public GameObject CharacterEyeObj;
		public GameObject CharacterAngerObj;
		public Animation ImpactRoninAnimation;
		public Text MessageText;
		public Text UniversityNameText;
		public Text StageText;

		void Awake()
		{
			// Child 7 starts hidden and appears only once ClickEventShowHideContent runs; Share
			// also hides it and shows it again.
			transform.GetChild (7).gameObject.SetActive (false);

			CharacterObj.GetComponent<Image> ().sprite = LoadData.LoadUniversityCharacter (MiniGameManager.instance.MiniGameClassInstance.Tag);
			CharacterEyeObj.GetComponent<Image> ().sprite = LoadData.LoadUniversityCharacterEye (MiniGameManager.instance.MiniGameClassInstance.Tag);
			UniversityNameText.text = StoreManager.instance.UniversityDictionary [MiniGameManager.instance.MiniGameClassInstance.Tag].Name;
			// Number is zero-based, so a university with Number 0 is shown as "stage1".
			StageText.text = "stage" + (StoreManager.instance.UniversityDictionary [MiniGameManager.instance.MiniGameClassInstance.Tag].Number + 1).ToString ();
			// The character entry is looked up by the university's Number rather than by Tag, so
			// it shares its index with the stage label.
			CharacterClass playerCharacterClass = PlayerManager.instance.CharacterDictionary [StoreManager.instance.UniversityDictionary[MiniGameManager.instance.MiniGameClassInstance.Tag].Number];
			RectTransform rectTransform = (RectTransform)CharacterObj.transform;
			float anchorX = rectTransform.anchorMin.x;
			float anchorY = rectTransform.anchorMin.y;
			// Offsets scale with the screen space between anchorMin and the far edge. For example,
			// anchorMin.x 0.5 on a 1080-wide screen gives 540, and a Rightmargin of 0.1 then moves
			// the character 54 units left.
			float adjustmentWidth = Screen.width * (1 - anchorX);
			float adjustmentHeight = Screen.height * (1 - anchorY);
			CharacterObj.transform.localPosition = new Vector3 ((float)(-adjustmentWidth * playerCharacterClass.RoninUIClass.Rightmargin), (float)(-adjustmentHeight * playerCharacterClass.RoninUIClass.Topmargin), 0);
			CharacterObj.transform.localScale = new Vector3 ((float)playerCharacterClass.RoninUIClass.Scale, (float)playerCharacterClass.RoninUIClass.Scale, 1f);
			// The eye uses the same spans, but its X is not negated, so a positive EyeClass.X
			// moves it right while a positive Y moves it down.
			CharacterEyeObj.transform.localPosition = new Vector3 (adjustmentWidth * (float)playerCharacterClass.RoninUIClass.EyeClass.X, -adjustmentHeight * (float)playerCharacterClass.RoninUIClass.EyeClass.Y, 0);
			CharacterAngerObj.SetActive (playerCharacterClass.RoninUIClass.IsAnger);
			MessageText.text = StoreManager.instance.UniversityDictionary [MiniGameManager.instance.MiniGameClassInstance.Tag].FailureMessage;

			// The music stays muted until MiniGameGameStartController.Awake unmutes it.
			SoundManager.instance.musicSource.mute = true;
		}

		IEnumerator Start ()
		{
			// The shake starts only after the first frame has finished rendering.
			yield return new WaitForEndOfFrame ();
			ImpactRoninAnimation.Play ("FailureRoninShake");

		}
		void Update ()
		{

		}

		public void ClickEventFaceBookShare()
		{
			SoundManager.instance.PlayEfect (SoundManager.EfectTypeEnum.BUTTON);
			// The coroutine is hosted by GameManager, so its lifetime is tied to that object
			// rather than to this screen.
			GameManager.instance.StartCoroutine (Share (UtilityManager.ShareTypeEnum.FACEBOOK));
		}

		public void ClickEventTwitterShare()
		{
			SoundManager.instance.PlayEfect (SoundManager.EfectTypeEnum.BUTTON);
			GameManager.instance.StartCoroutine (Share (UtilityManager.ShareTypeEnum.TWITTER));
		}

		public void ClickEventShowHideContent()
		{
			SoundManager.instance.PlayEfect (SoundManager.EfectTypeEnum.LAUGH);
			// Child 6 is locked so the hidden content can be revealed only once.
			transform.GetChild (6).GetComponent<Button>().interactable = false;
			transform.GetChild (7).gameObject.SetActive (true);
		}

		public void ClickEventClose()
		{
			SoundManager.instance.PlayEfect (SoundManager.EfectTypeEnum.BUTTON);
			MiniGameManager.instance.EventStart (MiniGameManager.EventTypeEnum.GAME_STATUS_RESULT);
		}

		public IEnumerator Share(UtilityManager.ShareTypeEnum type)
		{
			// ボタンを切る
			transform.GetChild (7).gameObject.SetActive (false);
			// スクリーンショット
			yield return GameManager.instance.StartCoroutine (UtilityManager.instance.TakeScreenShot());
			// The PNG is read only after TakeScreenShot has finished, so it holds the capture
			// taken while child 7 was hidden.
			byte[] imageByte = UtilityManager.instance.ScreenShotSprite.texture.EncodeToPNG();
			yield return new WaitForEndOfFrame ();

			// Passing false asks for the failure wording; the success screen passes true.
			string shareMessage = UtilityManager.instance.GetShareMessage(StoreManager.instance.UniversityDictionary[MiniGameManager.instance.MiniGameClassInstance.Tag], false);
			// If the message is empty, nothing is posted, but child 7 is still shown again below.
			if (!string.IsNullOrEmpty(shareMessage)) {
				if (type == UtilityManager.ShareTypeEnum.TWITTER) {
					SocialPost.twitter(shareMessage, imageByte, null);
				} else if (type == UtilityManager.ShareTypeEnum.FACEBOOK) {
					SocialPost.facebook(shareMessage, imageByte, null);
				}
			}
			// ボタンを戻す
			transform.GetChild (7).gameObject.SetActive (true);
		}
	}
}
