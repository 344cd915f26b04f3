/*
 * Setback status screen whose Awake branches on the current event. For MINI_GAME, it shows the
 * setback coins for PreLevel and the university's ratio before and after raising RatioNumber. A
 * discovery bonus appears only on the first failure there. For SETBACK_ITEM_STATUS, it shows the
 * coins and the item reason, resets the item's setback to 0 and always shows the discovery bonus.
 * ClickEventRoninStart then opens the prologue that matches the event.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Solleren{
	public class SetbackStatusController : MonoBehaviour {
		public Text CoinTitleText;
		public Text UniversityTitleName;
		public Text RatioLabelText;
		public Text DiscoveryTitleText;
		public Text BonusLabelText;
		public GameObject DiscoveryGameObject;
		void Awake(){
			CoinTitleText.fontSize = Config.FONT_SIZE_18;
			UniversityTitleName.fontSize = Config.FONT_SIZE_18;
			DiscoveryTitleText.fontSize = Config.FONT_SIZE_18;
			BonusLabelText.fontSize  = Config.FONT_SIZE_18;
			RatioLabelText.fontSize = Config.FONT_SIZE_18;
			if(EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.MINI_GAME){
				// Only displays the coin amount keyed by PreLevel; nothing here adds coins.
				CoinTitleText.text = LoadData.LoadJson("CoinApply")["setback"][PlayerManager.instance.PlayerStatus.PreLevel.ToString()].Get<long>().ToString() + "コインプレゼント";
				UniversityTitleName.text = StoreManager.instance.UniversityDictionary[MiniGameManager.instance.MiniGameClassInstance.Tag].Name;
				// Ratio is read before the increment and again after it to build a "before →
				// after" label.
				string ratioLabel = "合格率:" + StoreManager.instance.UniversityDictionary[MiniGameManager.instance.MiniGameClassInstance.Tag].Ratio.ToString() + "% → ";
				// Runs on every Awake, so each time this screen is created RatioNumber rises by
				// one.
				StoreManager.instance.UniversityDictionary[MiniGameManager.instance.MiniGameClassInstance.Tag].RatioNumber++;
				RatioLabelText.GetComponent<Text>().text = ratioLabel + StoreManager.instance.UniversityDictionary[MiniGameManager.instance.MiniGameClassInstance.Tag].Ratio.ToString() + "%";
				// The discovery section is shown only for the university's first failure;
				// otherwise it is hidden. With DeviationBonus 15 and RATIO_BONUS 5, the label
				// reads "10% → 15%".
				if(!StoreManager.instance.UniversityDictionary[MiniGameManager.instance.MiniGameClassInstance.Tag].IsFailureExperienced){
					StoreManager.instance.UniversityDictionary[MiniGameManager.instance.MiniGameClassInstance.Tag].IsFailureExperienced = true;
					DiscoveryTitleText.text = "新発見(ざせつ/不合格)";
					BonusLabelText.text = "偏差値ボーナス " + (PlayerManager.instance.PlayerStatus.DeviationBonus - Config.RATIO_BONUS).ToString() + "% → " + PlayerManager.instance.PlayerStatus.DeviationBonus.ToString() + "%";
				}else {
					DiscoveryGameObject.SetActive(false);
				}
			}else if(EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.SETBACK_ITEM_STATUS){
				CoinTitleText.text = LoadData.LoadJson("CoinApply")["setback"][PlayerManager.instance.PlayerStatus.PreLevel.ToString()].Get<long>().ToString() + "コインプレゼント";
				UniversityTitleName.text = ItemManager.instance.ItemClassDictionary[ItemManager.instance.HitItemTag].Reason;
				string ratioLabel = "ざせつ率:" + ItemManager.instance.ItemClassDictionary[ItemManager.instance.HitItemTag].Setback.ToString() + "% → ";
				// The item's setback is cleared here, so a value of 30 shows as "30% → 0%".
				ItemManager.instance.ItemClassDictionary[ItemManager.instance.HitItemTag].Setback = 0;
				RatioLabelText.GetComponent<Text>().text = ratioLabel + ItemManager.instance.ItemClassDictionary[ItemManager.instance.HitItemTag].Setback.ToString() + "%";
				// Unlike the mini-game branch, this one shows the discovery section every time.
				DiscoveryTitleText.text = "新発見(ざせつ/不合格)";
				BonusLabelText.text = "偏差値ボーナス " + (PlayerManager.instance.PlayerStatus.DeviationBonus - Config.RATIO_BONUS).ToString() + "% → " + PlayerManager.instance.PlayerStatus.DeviationBonus.ToString() + "%";
			}
		}

		void Start () {
			
		}
		
		// Update is called once per frame
		void Update () {
			
		}
		public void ClickEventRoninStart(){
			SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);
			if(EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.MINI_GAME){
				// The mini-game is ended before its setback prologue starts; the item path starts
				// its prologue directly.
				MiniGameManager.instance.EventEnd();
				EventManager.instance.EventStart(EventManager.EventTypeEnum.SETBACK_MINI_GAME_PROLOGUE);
			}else if(EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.SETBACK_ITEM_STATUS){
				EventManager.instance.EventStart(EventManager.EventTypeEnum.SETBACK_ITEM_PROLOGUE);
			}
		}
	}
}
