/*
 * Shows an exam's pass chance and then decides the outcome. Awake fills the university character,
 * the deviation and ratio texts and the ratio bar, mutes the music, and hides the result button.
 * ClickEventShowResultButton reveals that button. ClickEventResultJudgment rolls against the ratio
 * and then either awards coins and success, or ends the game with setback coins and failure. Floor
 * headers are refreshed in both cases.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Solleren{
	public class MiniGameExamResultController : MonoBehaviour {
		public Transform  BarImageTrans;
		public Animation HideButtonAnimation;
		/// <summary>
		/// Static; assigned in Awake and used by both click handlers.
		/// </summary>
		private static Button ResultButton = null;	
		void Awake () {
			ResultButton = transform.GetChild(4).GetComponent<Button>();
			ResultButton.interactable = false;
			ResultButton.gameObject.SetActive(false);
			transform.GetChild(1).GetComponent<Image>().sprite = LoadData.LoadUniversityCharacter(MiniGameManager.instance.MiniGameClassInstance.Tag);
			transform.GetChild(2).GetChild(0).GetComponent<Text>().text = "偏差値 +" + MiniGameManager.instance.ExaminationDeviation.ToString();
			transform.GetChild(2).GetChild(1).GetComponent<Text>().text = "合格率：" + MiniGameManager.instance.ExaminationRatio.ToString() + "％";
			// A ratio of 65 gives an x scale of 0.65, so the bar's width matches the percentage.
			float	expection = MiniGameManager.instance.ExaminationRatio / 100f;
			BarImageTrans.localScale = new Vector3(expection, 1f, 1f);
			SoundManager.instance.musicSource.mute = true;
		}

		void Start () {
			
		}
		
		// Update is called once per frame
		void Update () {
			
		}

		public void ClickEventShowResultButton(){
			SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.TALK_TAP);
			// Disables the child 3 button so the reveal can't be repeated.
			transform.GetChild(3).GetComponent<Button>().interactable = false;
			ResultButton.gameObject.SetActive(true);
			ResultButton.interactable = true;
			HideButtonAnimation.Play("ResultButton");
		}

		public void ClickEventResultJudgment () {
			SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.TALK_TAP);
			// Random.Range with ints excludes the maximum, so the roll is 1 to 100. A ratio of 65
			// passes on 65 of the 100 values; 0 never passes and 100 always does.
			int resultNumber = Random.Range(1, 101);
			// Until the tutorial has ended, the failure branch is always taken, whatever the roll.
			if((resultNumber <= MiniGameManager.instance.ExaminationRatio) && TutorialManager.instance.IsTutorialEnded){
				PlayerManager.instance.PlayerStatus.Coin += (int)LoadData.LoadJson("CoinApply")["examSuccess"][MiniGameManager.instance.MiniGameClassInstance.Tag].Get<long>();
				// Records the university's first success for this tag.
				if(!StoreManager.instance.UniversityDictionary[MiniGameManager.instance.MiniGameClassInstance.Tag].IsSuccessExperienced){
					StoreManager.instance.UniversityDictionary[MiniGameManager.instance.MiniGameClassInstance.Tag].IsSuccessExperienced = true;
				}
				MiniGameManager.instance.EventStart(MiniGameManager.EventTypeEnum.GAME_SUCCESS);
			}else{
				GameManager.instance.GameOver();
				// During the tutorial, coins are set rather than added: the setback reward for
				// PreLevel plus the level-1 "levelUp" reward.
				if(!TutorialManager.instance.IsTutorialEnded){
					int coin = (int)LoadData.LoadJson("CoinApply")["setback"][PlayerManager.instance.PlayerStatus.PreLevel.ToString()].Get<long>()
					+ (int)LoadData.LoadJson("CoinApply")["levelUp"]["1"].Get<long>();
					PlayerManager.instance.PlayerStatus.Coin =  coin;
				}else{
					PlayerManager.instance.PlayerStatus.Coin += (int)LoadData.LoadJson("CoinApply")["setback"][PlayerManager.instance.PlayerStatus.PreLevel.ToString()].Get<long>();
				}
				MiniGameManager.instance.EventStart(MiniGameManager.EventTypeEnum.GAME_FAILURE);
			}
			// Runs after both branches so headers show the new coin total.
			FloorManager.instance.RefreshFloorHeaderAll();
		}
	}
}
