/*
 * Builds the success screen for the current university. Awake fills the character image, name,
 * stage label and success message, then mutes the music. Start plays the pass animation once the
 * first frame has ended. Close ends the mini game, restores the main music, adds
 * ExaminationDeviation to the player's CurrentDeviation, refreshes the floor header after half a
 * second and spawns a balloon showing the gain. Sharing works as on the failure screen, but
 * toggles child 5 and asks for the success wording.
 */
using UnityEngine;
using System.Collections;

namespace Solleren
{
	using UnityEngine.UI;

	public class MiniGameGameSuccessController : MonoBehaviour
	{
		public Text MessageText;
		public Animation ImpactGokakuAnimation;
		public Text UniversityNameText;
		public Text StageText;

		void Awake()
		{
			// Child 5 stays hidden until ClickEventShowHideContent runs; Share also hides it and
			// shows it again.
			transform.GetChild (5).gameObject.SetActive (false);

			transform.GetChild(1).GetComponent<Image>().sprite = LoadData.LoadUniversityCharacter(MiniGameManager.instance.MiniGameClassInstance.Tag);
			UniversityNameText.text = StoreManager.instance.UniversityDictionary [MiniGameManager.instance.MiniGameClassInstance.Tag].Name;
			// Number is zero-based, so Number 0 is shown as "stage1".
			StageText.text = "stage" + (StoreManager.instance.UniversityDictionary [MiniGameManager.instance.MiniGameClassInstance.Tag].Number + 1).ToString ();
			MessageText.text = StoreManager.instance.UniversityDictionary [MiniGameManager.instance.MiniGameClassInstance.Tag].SuccessMessage;

			SoundManager.instance.musicSource.mute = true;
		}

		IEnumerator Start ()
		{
			yield return new WaitForEndOfFrame ();
			ImpactGokakuAnimation.Play ("SuccessGoKaku");
		}

		void Update ()
		{

		}

		 void OnGUI ()
		 {

		 }

		public void ClickEventFaceBookShare()
		{
			SoundManager.instance.PlayEfect (SoundManager.EfectTypeEnum.BUTTON);
			GameManager.instance.StartCoroutine (Share (UtilityManager.ShareTypeEnum.FACEBOOK));
		}

		public void ClickEventTwitterShare()
		{
			SoundManager.instance.PlayEfect (SoundManager.EfectTypeEnum.BUTTON);
			GameManager.instance.StartCoroutine (Share (UtilityManager.ShareTypeEnum.TWITTER));
		}

		public void ClickEventShowHideContent()
		{
			SoundManager.instance.PlayEfect (SoundManager.EfectTypeEnum.CHREE);
			// Child 4 is locked so the hidden content can be revealed only once.
			transform.GetChild (4).GetComponent<Button>().interactable = false;
			transform.GetChild (5).gameObject.SetActive (true);
		}

		public void ClickEventClose()
		{
			SoundManager.instance.PlayEfect (SoundManager.EfectTypeEnum.BUTTON);
			// Unlike the failure screen, close leaves the mini game entirely instead of moving to
			// the result event.
			MiniGameManager.instance.EventEnd ();
			// BGMを変更する
			SoundManager.instance.PlayMusic(SoundManager.MusicTypeEnum.MAIN);
			SoundManager.instance.musicSource.mute = false;
			PlayerManager.instance.PlayerController.StandAnimation ();
			// The whole running total is credited, including the UpDeviation it was seeded with in
			// MiniGameGameStartController.Start.
			PlayerManager.instance.PlayerStatus. CurrentDeviation += MiniGameManager.instance.ExaminationDeviation;
			GameManager.instance.StartCoroutine(WaitPostExamDevietion());
			// "#0.000" always shows three decimals and at least one integer digit, for example 2.5
			// → "2.500" and 0.25 → "0.250".
			GameManager.instance.StartCoroutine (ItemManager.instance.InstantiateTargetBalloon (MiniGameManager.instance.ExaminationDeviation.ToString("#0.000"), ItemManager.TargetTypeEnum.BALLOON));
		}

		IEnumerator WaitPostExamDevietion()
		{
			// The floor header is refreshed half a second after the deviation is credited.
			yield return new WaitForSeconds (0.5f);
			FloorManager.instance.RefreshFloorHeaderPlayerStatus ();
		}

		public IEnumerator Share(UtilityManager.ShareTypeEnum type)
		{
			// ボタンを切る
			transform.GetChild (5).gameObject.SetActive (false);
			// スクリーンショット
			yield return GameManager.instance.StartCoroutine (UtilityManager.instance.TakeScreenShot());
			// The PNG is read only after TakeScreenShot has finished, so it holds the capture
			// taken while child 5 was hidden.
			byte[] imageByte = UtilityManager.instance.ScreenShotSprite.texture.EncodeToPNG();
			yield return new WaitForEndOfFrame ();

			// Passing true asks for the success wording; the failure screen passes false.
			string shareMessage = UtilityManager.instance.GetShareMessage(StoreManager.instance.UniversityDictionary[MiniGameManager.instance.MiniGameClassInstance.Tag], true);
			if (!string.IsNullOrEmpty(shareMessage)) {
				if (type == UtilityManager.ShareTypeEnum.TWITTER) {
					SocialPost.twitter(shareMessage, imageByte, null);
				} else if (type == UtilityManager.ShareTypeEnum.FACEBOOK) {
					SocialPost.facebook(shareMessage, imageByte, null);
				}
			}
			// ボタンを戻す
			transform.GetChild (5).gameObject.SetActive (true);
		}
	}
}
