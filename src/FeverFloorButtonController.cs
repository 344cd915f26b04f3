/*
 * Drives the fever button. Start copies the saved fever count into the fever manager. A tap then
 * picks one path from the review flags, that count and the share-incentive flag: a dialog offering
 * review or use, a review-only dialog, an immediate fever, a share offer, or a wait notice. Share
 * takes a screenshot and encodes it as PNG. It posts to Twitter or Facebook with
 * UtilityManager.CallbackTakeFever as the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Solleren{
	public class FeverFloorButtonController : MonoBehaviour {
		public FeverFloorButtonController () {
		}	
		void Awake(){
			
		}

		void Start () {
			// Loads the "FeverCount" key, defaulting to 0 when it was never saved, and replaces
			// the manager's value.
			FeverManager.instance.FeverCount = PlayerPrefs.GetInt("FeverCount", 0);
		}

		// Update is called once per frame
		void Update () {
		}

		public void ClickEventFeverButton(){
			SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);
			// The click sound plays first, but the tap does nothing else unless the tutorial is
			// over, no event is running and the splash has finished.
			if(TutorialManager.instance.IsTutorialEnded && !EventManager.instance.IsEvent && GameManager.instance.IsSplashEnded){
				// The review paths apply while neither the review-ended flag nor IsAppleReview is
				// set.
				if(!(UtilityManager.instance.IsReviewEnded || UtilityManager.instance.IsAppleReview)){
					if(FeverManager.instance.FeverCount > 0){
						string	reviewLabel	= "星5でレビューをしてゲット！";
						reviewLabel	= "星5ﾚﾋﾞｭｰでｹﾞｯﾄ!";
						// "decide1" (the review label) starts FEVER_DIALOG_REVIEW, "decide2"
						// spends a fever through the FEVER event, and "decide3" closes without
						// action.
						DialogManager.Instance.ShowCustomDialog("やる気ボタン", "やる気ボタンを使うと、フィーバーが発生！", reviewLabel, "使う", "やめとく",(string result) => {
							if(result.Equals("decide1")){
								EventManager.instance.EventStart(EventManager.EventTypeEnum.FEVER_DIALOG_REVIEW);
							}else if(result.Equals("decide2")){
								EventManager.instance.EventStart(EventManager.EventTypeEnum.FEVER);
							}else if(result.Equals("decide3")){
							}
						});
					}else{
						// With no fevers in stock, only the review offer is shown; a true result
						// starts the review event.
						DialogManager.Instance.SetLabel("星5でレビューをしてゲット！", "やめとく", "やめとく");
						DialogManager.Instance.ShowSelectDialog("やる気ボタン", "やる気ボタンを使うと、フィーバーが発生！",(bool result) => {
							if(result == true){
								EventManager.instance.EventStart(EventManager.EventTypeEnum.FEVER_DIALOG_REVIEW);
							}
						});
					}
				}else if(FeverManager.instance.FeverCount > 0){
					// Once review is no longer offered, a stocked fever is used at once with no
					// dialog.
					EventManager.instance.EventStart(EventManager.EventTypeEnum.FEVER);
				}else if(!(UtilityManager.instance.IsIncentiveFeverShareEnded || UtilityManager.instance.IsAppleReview)){
					DialogManager.Instance.ShowCustomDialog("やる気ボタン", "友達にシェアでやる気ボタン１回プレゼント", "Twitter", "Facebook", "やめとく", (string result) => {
						if(result.Equals("decide1")){
							// The coroutine runs on GameManager, so its lifetime follows that
							// object rather than this button.
							GameManager.instance.StartCoroutine(Share(UtilityManager.ShareTypeEnum.TWITTER));
						}else if(result.Equals("decide2")){
							GameManager.instance.StartCoroutine(Share(UtilityManager.ShareTypeEnum.FACEBOOK));
						}else if(result.Equals("decide3")){
						}
					});
				}else{
					DialogManager.Instance.SetLabel("Lavel", "Cancel", "OK");
					// Final fallback: a notice whose callback only plays a sound.
					DialogManager.Instance.ShowSubmitDialog("フィーバーモード", "10分ぐらいでたまるぞい！もう少し待つのじゃ！", (bool result) => {
						SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);
					});
				}
			}
		}

		public	IEnumerator	Share (UtilityManager.ShareTypeEnum type) {
			JsonNode shareTextsJson = LoadData.LoadJson("ShareTexts");
			string	shareMessage	= string.Empty;
			// Waits for the screenshot coroutine to finish before reading ScreenShotSprite.
			yield  return GameManager.instance.StartCoroutine(UtilityManager.instance.TakeScreenShot());
			byte[]	imageByte = UtilityManager.instance.ScreenShotSprite.texture.EncodeToPNG();
			yield return new WaitForEndOfFrame();
			if(type == UtilityManager.ShareTypeEnum.TWITTER){
				// Both networks post the same "screenshot"/"message" entry from ShareTexts.
				shareMessage = shareTextsJson["screenshot"]["message"].Get<string>();
				SocialPost.twitter(shareMessage, imageByte,new SocialPost.Callback(UtilityManager.CallbackTakeFever));
			}else if(type == UtilityManager.ShareTypeEnum.FACEBOOK){
				shareMessage = shareTextsJson["screenshot"]["message"].Get<string>();
				SocialPost.facebook(shareMessage, imageByte, new SocialPost.Callback(UtilityManager.CallbackTakeFever));
			}
		}
	}
}
