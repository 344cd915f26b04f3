/*
 * Fills the character diary grid from PlayerManager's CharacterDictionary and drives the detail
 * panel that DiaryManager exposes as ActiveThumbnailTransform. Each character's Level serves as
 * both the button's child index and the sprite index. Owned characters get a coloured, tappable
 * button whose click fills the panel and records the character in
 * DiaryManager.ActiveCharacterClass, and the first owned one is shown at once. Unowned ones are
 * blacked out and disabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Solleren
{
	/// <summary>
	/// キャラ図鑑を管理コントローラークラス.
	/// </summary>
	public class DiaryCharacterController : MonoBehaviour
	{
		/// <summary>
		/// Buttonボタンコンテンツのtransform.
		/// </summary>
		private Transform buttonContentTransform;
		
		/// <summary>
		/// Thumbnailコンテンツのtransform.
		/// </summary>
		private Transform ThumbnailContentTransform;
		
		/// <summary>
		/// Awake this instance.
		/// </summary>
		private void Awake()
		{
		    // Indexed directly by each character's Level, so it must hold an entry for every Level
		    // present in the dictionary.
		    var thumbnails = LoadData.LoadMultiple("characters");
            // First child is the button grid; child N of it belongs to the character whose Level
            // is N.
            buttonContentTransform = transform.GetChild(0);
			ThumbnailContentTransform = DiaryManager.instance.ActiveThumbnailTransform;
            
			// Stays false until the panel has been filled, so only the first owned character in
			// dictionary iteration order is shown before any tap.
			var isFirstFlg = false;
            foreach (var level in PlayerManager.instance.CharacterDictionary.Keys)
            {
                var characterClass = PlayerManager.instance.CharacterDictionary[level];
                
                buttonContentTransform.GetChild(characterClass.Level).GetComponent<Image>().sprite = thumbnails[characterClass.Level]; //読み込んだ画像をボタンに代入する
                
                if (characterClass.IsHaveNumber) //もし、その画像を所持済みならば
                {
                    //すべて見るボタン押下時の処理
                    buttonContentTransform.GetChild (characterClass.Level).GetComponent<Image> ().color = new Color (1f, 1f, 1f, 1f); //白黒で表示していた物を色付きにする
                    buttonContentTransform.GetChild (characterClass.Level).GetComponent<Button> ().interactable = true; //タップ出来なかった物をタップできるようにする
                    // The lambda captures this iteration's characterClass, so each button fills
                    // the panel with its own character.
                    buttonContentTransform.GetChild(characterClass.Level).GetComponent<Button>().onClick.AddListener(() =>
                    {
						SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);
						
                        ThumbnailContentTransform.GetChild(0).GetChild(0).GetComponent<Text>().text = characterClass.Name; //名前
                        ThumbnailContentTransform.GetChild(1).GetComponent<Image>().sprite = thumbnails[characterClass.Level];
                        ThumbnailContentTransform.GetChild(2).GetChild(0).GetChild(0).GetComponent<Text>().text = characterClass.Deviation + "くらい"; //体重
                        ThumbnailContentTransform.GetChild(2).GetChild(1).GetComponent<Text>().text = characterClass.Description; //説明
                        ThumbnailContentTransform.GetChild(3).GetChild(0).GetComponent<Text>().text = characterClass.Message; //メッセージ
						
						DiaryManager.instance.ActiveCharacterClass = characterClass;
                    }); 
                    // Same panel fill as the click handler, run once without the button sound so
                    // the panel is not empty when the diary opens.
                    if (!isFirstFlg)
                    {
	                    isFirstFlg = true;
	                    
	                    ThumbnailContentTransform.GetChild(0).GetChild(0).GetComponent<Text>().text = characterClass.Name; //名前
	                    ThumbnailContentTransform.GetChild(1).GetComponent<Image>().sprite = thumbnails[characterClass.Level];
	                    ThumbnailContentTransform.GetChild(2).GetChild(0).GetChild(0).GetComponent<Text>().text = characterClass.Deviation + "くらい"; //体重
	                    ThumbnailContentTransform.GetChild(2).GetChild(1).GetComponent<Text>().text = characterClass.Description; //説明
	                    ThumbnailContentTransform.GetChild(3).GetChild(0).GetComponent<Text>().text = characterClass.Message; //メッセージ
					
						DiaryManager.instance.ActiveCharacterClass = characterClass;
                    }
                }
                else
                {
                    //すべて見るボタン押下時の処理
                    buttonContentTransform.GetChild (characterClass.Level).GetComponent<Image> ().color = new Color (0f, 0f, 0f, 1f); //白黒で表示させる
                    // Black with full alpha shows the sprite as a silhouette; no listener is added
                    // and the disabled Button cannot be tapped.
                    buttonContentTransform.GetChild (characterClass.Level).GetComponent<Button> ().interactable = false; //所持してないもの(グレーアウト)は、タップ出来ないようにする
                }
            }
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		private void Start()
		{
		}
                       
		/// <summary>
		/// Update this instance.
		/// </summary>
		private void Update()
		{
		}
	}
}
