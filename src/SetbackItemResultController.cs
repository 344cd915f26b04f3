/*
 * Result screen for an item setback. Awake fills the reason and message for the item under
 * HitItemTag and hides the extra content. Start plays a shake animation after the first frame. The
 * buttons reveal the hidden content, share a screenshot, or move on to the SETBACK_ITEM_STATUS
 * event. While a share captures the screen, the footer inside the hidden content is switched off.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Solleren{
	public class SetbackItemResultController : MonoBehaviour {
		public GameObject HideFooterContent;
		public Text ReasonTitleText, MessageTitleText;
		public Animation FailureZasetsuAnimation;
		/// <summary>
		/// Static; assigned from child 4 in Awake.
		/// </summary>
		private static GameObject HideContent = null;
		void Awake(){
			HideContent = transform.GetChild(4).gameObject;
			// The inspector value of HideFooterContent is replaced by this lookup inside
			// HideContent.
			HideFooterContent = HideContent.transform.GetChild(1).GetChild(1).gameObject;
			HideContent.SetActive(false);
			ReasonTitleText.text = "理由\n" + ItemManager.instance.ItemClassDictionary[ItemManager.instance.HitItemTag].Reason;
			MessageTitleText.text = ItemManager.instance.ItemClassDictionary[ItemManager.instance.HitItemTag].Message;
		}

		IEnumerator Start(){
			// Waits until the end of the first frame before starting the shake.
			yield return new WaitForEndOfFrame();
			FailureZasetsuAnimation.Play("FailureZasetsuShake");
		}	
		
		// Update is called once per frame
		void Update () {
			
		}

		public void ClickEventFaceBookShare(){
			SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);
			GameManager.instance.StartCoroutine(Share(UtilityManager.ShareTypeEnum.FACEBOOK));
		}

		public void ClickEventTwitterShare(){
			SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);
			GameManager.instance.StartCoroutine(Share(UtilityManager.ShareTypeEnum.TWITTER));
		}

		public void ClickEventShowHideContent(){
			SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.LAUGH);
			HideContent.SetActive(true);
			HideFooterContent.SetActive(true);
		}

		public void ClickEventClose(){
			SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);
			EventManager.instance.EventStart(EventManager.EventTypeEnum.SETBACK_ITEM_STATUS);
		}

		public	IEnumerator	Share (UtilityManager.ShareTypeEnum type) {
			// Hidden so the footer is left out of the screenshot; it is shown again at the end.
			HideFooterContent.SetActive(false);
			yield  return GameManager.instance.StartCoroutine(UtilityManager.instance.TakeScreenShot());
			byte[] imageByte = UtilityManager.instance.ScreenShotSprite.texture.EncodeToPNG();
			yield return new WaitForEndOfFrame();
			string shareMessage = UtilityManager.instance.GetShareMessage(ItemManager.instance.ItemClassDictionary[ItemManager.instance.HitItemTag], false);
			// Posting is skipped on a null or empty message, but the footer is still restored. No
			// post callback is passed here.
			if(!string.IsNullOrEmpty(shareMessage)){
				if(type == UtilityManager.ShareTypeEnum.TWITTER){
					SocialPost.twitter(shareMessage,imageByte, null);
				}else if(type == UtilityManager.ShareTypeEnum.FACEBOOK){
					SocialPost.facebook(shareMessage,imageByte, null);
				}
			}
			HideFooterContent.SetActive(true);
			yield break;
		}
	}
}
