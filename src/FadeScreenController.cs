/*
 * Plays a frame wipe: the Start coroutine animates the static scale and Update applies it,
 * stretching the four frames by scale and the thumbnail frame by 1 - scale. Scale runs 0 → 0.8 →
 * 0.7 → 1, then the current tutorial or event state decides the next step, ads are hidden and the
 * player stands. After one second scale falls to 0, main music plays unmuted, ads return outside
 * TUTORIAL, and the object destroys itself.
 */
using System.Collections;
using UnityEngine;

namespace Solleren
{
	/// <summary>
	/// FadeSCreenコントローラー.
	/// </summary>
	public class FadeScreenController : MonoBehaviour
	{
		/// <summary>
		/// The top frame game object.
		/// </summary>
		public GameObject TopFrameGameObject;
		
		/// <summary>
		/// The right frame game object.
		/// </summary>
		public GameObject RightFrameGameObject;
		
		/// <summary>
		/// The bottom frame game object.
		/// </summary>
		public GameObject BottomFrameGameObject;
		
		/// <summary>
		/// The left frame game object.
		/// </summary>
		public GameObject LeftFrameGameObject;
		
		/// <summary>
		/// Scaled by 1 - scale, so it is full size while the frames are at zero and vanishes when
		/// they reach 1.
		/// </summary>
		public GameObject ThumbanilFrameGameObject;

		/// <summary>
		/// The scale.
		/// </summary>
		static float scale;

        /// <summary>
        /// Is開始.
        /// </summary>
        static bool IsFadeStart = false;
		
		/// <summary>
		/// Awake this instance.
		/// </summary>
		private void Awake()
		{
		    ThirdPartyManager.instance.HideIconAd(); //広告非表示
		}

		/// <summary>
		/// 開始処理.
		/// </summary>
		/// <returns>The start.</returns>
		private IEnumerator Start()
		{
			// IsFadeStart is raised only after this wait, so Update leaves the frames alone on the
			// first frame.
			yield return new WaitForEndOfFrame();

			IsFadeStart = true;
			var time = 0f;

			// time grows by deltaTime × 3, so this phase lasts about 1/3 s; the next two use 4 and
			// 5, about 0.25 s and 0.2 s.
			while (time <= 1f)
			{
				scale = Mathf.Lerp(0f, 0.8f, time);
				time += Time.deltaTime * 3f;
				yield return 0;
			}

			time = 0f;

			while (time <= 1f)
			{
				scale = Mathf.Lerp(0.8f, 0.7f, time);
				time += Time.deltaTime * 4f;
				yield return 0;
			}

			time = 0f;

			while (time <= 1f)
			{
				scale = Mathf.Lerp(0.7f, 1f, time);
				time += Time.deltaTime * 5f;
				yield return 0;
			}

			// The loop exits once time passes 1, possibly short of the target, so the end value is
			// pinned here.
			scale = 1f;
			
			if (TutorialManager.instance.EventTypeVal == (int)TutorialManager.EventTypeEnum.MINI_GAME) //店舗チュートリアル中なら
			{
			    TutorialManager.instance.EventStart(TutorialManager.EventTypeEnum.STORE); //店舗ボタンを操作可能にする
			    EventManager.instance.EventEnd();
			} 
			else if (EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.SETBACK_MINI_GAME_PROLOGUE ||
			         EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.SETBACK_ITEM_PROLOGUE) //画面遷移 17店舗から戻る　or 16レベルアップから戻ってきたとき
			{
			    EventManager.instance.EventEnd(); //画面が明るくなったら操作可能にする
			}
			else if (EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.TUTORIAL) //試験合格後、アップグレード中なら
			{
			    TutorialManager.instance.EventStart(TutorialManager.EventTypeEnum.ITEM_HOW_TO_GET); //欠点を知る方法説明を開始する
			}
			
            ThirdPartyManager.instance.HideBannerAd(); //バナー非表示
            ThirdPartyManager.instance.HideIconAd(); //広告非表示
            // StandAnimation sets IsStay, so the player keeps standing until the next direction
            // roll in PlayerController clears it.
            PlayerManager.instance.PlayerController.StandAnimation();

            yield return new WaitForSeconds(1f);

            time = 0f;

            while (time <= 1f)
			{
				scale = Mathf.Lerp(1f, 0f, time);
				time += Time.deltaTime * 5f;
				yield return 0;
			}
            scale = 0f;
            yield return new WaitForEndOfFrame();
            // Update stops rescaling from here, leaving the frames at zero until the object is
            // destroyed.
            IsFadeStart = false;
            SoundManager.instance.PlayMusic(SoundManager.MusicTypeEnum.MAIN);
            SoundManager.instance.musicSource.mute = false;

            if (EventManager.instance.EventTypeVal != (int)EventManager.EventTypeEnum.TUTORIAL) //通常以外の操作中なら
            {
                ThirdPartyManager.instance.SwitchBannerAd(EventManager.instance.EventTypeVal); //バナー表示
                ThirdPartyManager.instance.ShowIconAd(); //広告表示
            }
            Destroy(gameObject);
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		private void Update()
		{
			if (IsFadeStart)
			{
				TopFrameGameObject.transform.localScale = new Vector3(1f, scale, 0f);
				RightFrameGameObject.transform.localScale = new Vector3(scale, 1f, 0f);
				BottomFrameGameObject.transform.localScale = new Vector3(1f, scale, 0f);
				LeftFrameGameObject.transform.localScale = new Vector3(scale, 1f, 0f);
				ThumbanilFrameGameObject.transform.localScale = new Vector3(1f - scale, 1f - scale, 0f);
			}
		}
	}
}
