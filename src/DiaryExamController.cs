/*
 * Builds the school diary grid from StoreManager's UniversityDictionary, using each university's
 * Number as both button child index and thumbnail index. The Thumbnails property loads the sprites
 * on first read into a static field, so every instance shares them, as it shares the static
 * transforms. Schools with IsSuccessExperienced get a coloured, tappable button that shows the
 * school's character sprite and name and records it in DiaryManager.ActiveUniversityClass; the
 * first one is shown at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Solleren
{
	/// <summary>
	/// 学校図鑑を管理コントローラークラス.
	/// </summary>
	public class DiaryExamController : MonoBehaviour
	{
		/// <summary>
		/// Buttonボタンコンテンツのtransform.
		/// </summary>
		static Transform buttonContentTransform = null;
		
		/// <summary>
		/// Thumbnailコンテンツのtransform.
		/// </summary>
		static Transform ThumbnailParentTransform;
		
		/// <summary>
		/// The thumbnails.
		/// </summary>
		static Sprite[] thumbnails;
		
		/// <summary>
		/// Awake this instance.
		/// </summary>
		private void Awake()
		{
            buttonContentTransform = transform.GetChild(0);
			// Child 0 of the thumbnail panel: its child 0 holds the character image, child 2 the
			// name text, and child 3 the object shown when no school qualifies.
			ThumbnailParentTransform = DiaryManager.instance.ThumbnailTransform.GetChild(0);
            
			var isFirstFlg = false;
            foreach (var key in StoreManager.instance.UniversityDictionary.Keys)
            {
                var universityClass = StoreManager.instance.UniversityDictionary[key];
                
                // The first read of Thumbnails here triggers the lazy load.
                buttonContentTransform.GetChild(universityClass.Number).GetComponent<Image>().sprite = Thumbnails[universityClass.Number]; //読み込んだ画像をボタンに代入する
                
                if (universityClass.IsSuccessExperienced) //もし、その画像を所持済みならば
                {
                    //すべて見るボタン押下時の処理
                    buttonContentTransform.GetChild (universityClass.Number).GetComponent<Image> ().color = new Color (1f, 1f, 1f, 1f); //白黒で表示していた物を色付きにする
                    buttonContentTransform.GetChild (universityClass.Number).GetComponent<Button> ().interactable = true; //タップ出来なかった物をタップできるようにする
                    // The click handler loads the school's character sprite by Tag again on every
                    // tap.
                    buttonContentTransform.GetChild(universityClass.Number).GetComponent<Button>().onClick.AddListener(() =>
                    {
						SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);
						
                        ThumbnailParentTransform.GetChild(0).GetComponent<Image>().sprite = LoadData.LoadUniversityCharacter(universityClass.Tag); //学校の後ろに写ってるキャラ
                        ThumbnailParentTransform.GetChild(2).GetChild(0).GetComponent<Text>().text = universityClass.Name; //学校名
						
						DiaryManager.instance.ActiveUniversityClass = universityClass;
                    }); 
                    if (!isFirstFlg)
                    {
	                    isFirstFlg = true;
	                    
	                    ThumbnailParentTransform.GetChild(0).GetComponent<Image>().sprite = LoadData.LoadUniversityCharacter(universityClass.Tag); //学校の後ろに写ってるキャラ
	                    ThumbnailParentTransform.GetChild(2).GetChild(0).GetComponent<Text>().text = universityClass.Name; //学校名
					
						DiaryManager.instance.ActiveUniversityClass = universityClass;
                    }
                }
                else
                {
                    //すべて見るボタン押下時の処理
                    buttonContentTransform.GetChild (universityClass.Number).GetComponent<Image> ().color = new Color (0f, 0f, 0f, 1f); //白黒で表示させる
                    buttonContentTransform.GetChild (universityClass.Number).GetComponent<Button> ().interactable = false; //所持してないもの(グレーアウト)は、タップ出来ないようにする
                }
            }

			// No school had IsSuccessExperienced, so the panel was never filled and child 3 is
			// made visible instead.
			if (!isFirstFlg)
			{
				ThumbnailParentTransform.GetChild(3).gameObject.SetActive(true);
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

		/// <summary>
		/// Gets or sets the thumbnails.
		/// </summary>
		/// <value>The thumbnails.</value>
		public Sprite[] Thumbnails
		{
			get
			{
				// Loaded only on first read; assigning null through the setter makes the next read
				// load again.
				if (thumbnails == null)
				{
					thumbnails = LoadData.LoadMultiple("universities");
				}
				return thumbnails;
			}

			set
			{
				thumbnails = value;
			}
		}
	}
}
