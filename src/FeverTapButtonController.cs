/*
 * Sets up the second child's button so that a tap starts FEVER_MODE, hides the icon and banner
 * ads, swaps in the pressed sprite and plays "Inspiration". Existing listeners are removed first,
 * so this is the only handler.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Solleren{
	public class FeverTapButtonController : MonoBehaviour {
		public Sprite PressedButtonSprite;
		public Animation FeverAnimation;
		void Awake(){
			transform.GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
			transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => {
				FeverManager.instance.EventStart(FeverManager.EventTypeEnum.FEVER_MODE);
				ThirdPartyManager.instance.HideIconAd();
				ThirdPartyManager.instance.HideBannerAd();
				transform.GetChild(1).GetComponent<Image>().sprite = PressedButtonSprite;
				FeverAnimation.Play("Inspiration");
			});
		}
		
		void Start () {
			
		}
		
		// Update is called once per frame
		void Update () {
		}
	}
}
