/*
 * Fills the diary's grid of item thumbnails and lets each unlocked item show its details in a
 * shared detail panel. Awake walks every entry of the item dictionary. Each item's Number is both
 * its child index in the grid and its index into the loaded sprite list. Only items whose setback
 * has been experienced are lit and clickable. The first such item reached fills the panel at once;
 * if there is none, the panel's fifth child is shown instead.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Solleren{
	public class DiarySetbackController : MonoBehaviour {
		/// <summary>
		/// Static so the click handlers can reach it; it is reassigned from the diary manager on
		/// every Awake.
		/// </summary>
		private static Transform ThumbnailContentTransform = null;
		void Awake () {
			var thumbnails = LoadData.LoadMultiple("items");
			ThumbnailContentTransform = DiaryManager.instance.ActiveThumbnailTransform;
			// Set by the first unlocked item reached, so later unlocked items don't overwrite the
			// panel. Which item counts as first follows the dictionary's enumeration order.
			bool isStart = false;
			foreach(string key in ItemManager.instance.ItemClassDictionary.Keys){
				ItemClass itemClass = ItemManager.instance.ItemClassDictionary[key];
				// Number must be valid for both lookups: Number 3 picks grid child 3 and
				// thumbnails[3].
				transform.GetChild(0).GetChild(itemClass.Number).GetComponent<Image>().sprite = thumbnails[itemClass.Number];
				if(itemClass.IsSetbackExperienced){
					transform.GetChild(0).GetChild(itemClass.Number).GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
					transform.GetChild(0).GetChild(itemClass.Number).GetComponent<Button>().interactable = true;
					// A click refills the panel the same way as the initial fill, then marks this
					// item as the active one.
					transform.GetChild(0).GetChild(itemClass.Number).GetComponent<Button>().onClick.AddListener(() => {
						SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);
						ThumbnailContentTransform.GetChild(0).GetChild(0).GetComponent<Text>().text = "理由\n" + itemClass.Reason;
						ThumbnailContentTransform.GetChild(1).GetComponent<Image>().sprite = thumbnails[itemClass.Number];
						ThumbnailContentTransform.GetChild(3).GetChild(0).GetComponent<Text>().text = itemClass.Message;
						DiaryManager.instance.ActiveItemClass = itemClass;
					});
					if(!isStart){
						isStart = true;
						ThumbnailContentTransform.GetChild(0).GetChild(0).GetComponent<Text>().text = "理由\n" + itemClass.Reason;
						ThumbnailContentTransform.GetChild(1).GetComponent<Image>().sprite = thumbnails[itemClass.Number];
						ThumbnailContentTransform.GetChild(3).GetChild(0).GetComponent<Text>().text = itemClass.Message;
						DiaryManager.instance.ActiveItemClass = itemClass;
					}
				}else{
					// Locked items are drawn solid black and their buttons are disabled.
					transform.GetChild(0).GetChild(itemClass.Number).GetComponent<Image>().color = new Color(0f, 0f, 0f, 1f);
					transform.GetChild(0).GetChild(itemClass.Number).GetComponent<Button>().interactable = false;
				}
			}
			// Reached only when no item was unlocked; the panel's other children keep their
			// previous contents.
			if(!isStart) ThumbnailContentTransform.GetChild(4).gameObject.SetActive(true);
		}

		void Start () {
			
		}
		
		// Update is called once per frame
		void Update () {
			
		}
	}
}
