using UnityEngine;

namespace Solleren
{
	/// <summary>
	/// アイテムコントローラー.
	/// </summary>
	public class ItemController : MonoBehaviour
	{
		public Animation ItemTrembleAnimation;

		/// <summary>
        /// Start this instance.
        /// </summary>
		private void Start()
		{
			ItemTrembleAnimation.Play("Tremble"); //アイテムの振動
		}
		
		private void Update()
		{
			if (EventManager.instance.IsEvent)
			{
				if (TutorialManager.instance.IsTutorialEnded) //チュートリアルが 済 なら
				{
					if (EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.SCREEN_SHOT) //発生中のイベントが 欠点が現れたイベント（現カオス状態）なら
					{
						if (!GetComponent<Renderer>().enabled)
						{
							GetComponent<Renderer>().enabled = true; //表示
						}
					}
					else
					{
						if (GetComponent<Renderer>().enabled) //表示されていたら
						{
							GetComponent<Renderer>().enabled = false; //非表示
						}
					}
				}
				else //チュートリアル中なら
				{
					if (TutorialManager.instance.EventTypeVal == (int)TutorialManager.EventTypeEnum.LEVEL_UP) //発生中のイベントが 欠点が現れたイベント（現カオス状態）なら
					{
						if (GetComponent<Renderer>().enabled) //表示されていたら
						{
							GetComponent<Renderer>().enabled = false; //非表示
						}
					}
					else
					{
						if (!GetComponent<Renderer>().enabled)
						{
							GetComponent<Renderer>().enabled = true; //表示
						}
					}
				}
			}
			else //イベントが発生してないとき
			{
				if (!GetComponent<Renderer>().enabled) //アイテムが表示されてなかったら
				{
					GetComponent<Renderer>().enabled = true; //表示
				}
			}
		}
		
		/// <summary>
		/// そのオブジェクトが破壊されるときの処理.
		/// </summary>
		private void OnDestroy()
		{
		}
	}
}
