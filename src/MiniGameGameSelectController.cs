/*
 * Shows the pre-game card for the current university. It displays the background sprite chosen by
 * the university's Number from the "universities" sprite set, its name, its stage label, and its
 * pass ratio as both text and a bar. The button starts the game.
 */
using UnityEngine;

namespace Solleren
{
	using UnityEngine.UI;

	public class MiniGameGameSelectController : MonoBehaviour
	{
		public Text UniversityNameText;
		public Text StageText;

		void Awake()
		{
			transform.GetChild(1).GetComponent<Image>().sprite = LoadData.LoadMultiple("universities")[StoreManager.instance.UniversityDictionary[MiniGameManager.instance.MiniGameClassInstance.Tag].Number];
			UniversityNameText.text = StoreManager.instance.UniversityDictionary [MiniGameManager.instance.MiniGameClassInstance.Tag].Name;
			// Number is zero-based, so Number 2 shows "Stage3".
			StageText.text = "Stage" + (StoreManager.instance.UniversityDictionary[MiniGameManager.instance.MiniGameClassInstance.Tag].Number + 1).ToString ();
			transform.GetChild(3).GetChild(0).GetComponent<Text>().text = "合格率：" + StoreManager.instance.UniversityDictionary [MiniGameManager.instance.MiniGameClassInstance.Tag].Ratio + "％";
			// Ratio is a percentage. It is cast to float before dividing, so 35 becomes a bar x
			// scale of 0.35 rather than truncating to 0.
			float barValueRaw = (float)StoreManager.instance.UniversityDictionary [MiniGameManager.instance.MiniGameClassInstance.Tag].Ratio / 100;
			transform.GetChild (3).GetChild (1).GetChild (0).localScale = new Vector3 (barValueRaw, 1f, 1f);
		}

		void Start()
		{
			
		}

		void Update()
		{

		}

		public void ClickEventMiniGameStart()
		{
			SoundManager.instance.PlayEfect (SoundManager.EfectTypeEnum.RESULT);
			MiniGameManager.instance.EventStart (MiniGameManager.EventTypeEnum.GAME_START);
		}
	}
}
