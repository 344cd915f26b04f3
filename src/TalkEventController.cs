/*
 * Plays a scripted conversation. Awake creates one bubble per talk under TargetGameObject, with
 * the right-hand bubble for "player" and the left-hand one otherwise, and sets the background for
 * the event type. Start resets the shared static state and makes the first advance. Each NextTalk
 * moves the target up one node height with iTween and blocks taps until CompleteHandler runs.
 * After all talks plus MORE_NODE_COUNT extra steps, CompleteHandler starts whatever follows for
 * the current event type.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace Solleren{
	public class TalkEventController : MonoBehaviour {
		public float TalkSpanSeccond = 0.2f;
		public GameObject TalkLeftNode, TalkRightNode,TargetGameObject;
		public Image BackgroundImage, WhiteShadowImage;
		public Canvas FadeScreenCanvas;
		/// <summary>
		/// These statics are shared by all instances and keep their values between conversations,
		/// so Start resets them.
		/// </summary>
		private static float upPosition = Config.START_POSITION;
		private static int touchCount = 0;
		private static bool isTouch = true;
		private static Hashtable table;

		private static Image ThumbanilImage = null;
		void Awake(){
			Transform parentTransform = TargetGameObject.transform;
			// The target starts at START_POSITION, but Start zeroes upPosition, so the first tween
			// moves to y = NODE_SIZE.
			TargetGameObject.transform.localPosition = new Vector3(0f, Config.START_POSITION, 0f);
			foreach(TalkClass tc in EventManager.instance.TalksClassList){
				GameObject node = null;
				// Only a name exactly equal to "player" uses the right-hand bubble.
				if(!tc.Name.Equals("player")){
					node = Instantiate(TalkLeftNode) as GameObject;
				}else {
					node = Instantiate(TalkRightNode) as GameObject;
				}
				node.transform.GetChild(0).GetChild(0).GetComponent<Text>().fontSize = Config.FONT_SIZE_15;
				node.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = tc.Message;
				node.transform.GetComponent<LayoutElement>().preferredHeight = Config.NODE_SIZE;
				node.transform.SetParent(parentTransform, false);
			}
			// The white shadow is partly opaque (alpha 0.65) only for FEVER; every other case
			// keeps it transparent.
			if(EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.LEVEL_UP_TALK){
				BackgroundImage.enabled = false;
				WhiteShadowImage.color = new Color(1f, 1f, 1f, 0f);
			}else if(EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.SETBACK_ITEM_TALK || EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.FAKE_SETBACK_ITEM_TALK){
				BackgroundImage.enabled = true;
				WhiteShadowImage.color = new Color(1f, 1f, 1f, 0f);
			}else if(EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.FEVER){
				BackgroundImage.enabled = false;
				WhiteShadowImage.color = new Color(1f, 1f, 1f, 0.65f);
			}else{
				BackgroundImage.enabled = true;
				WhiteShadowImage.color = new Color(1f, 1f, 1f, 0f);
			}
			SoundManager.instance.musicSource.mute = true;
		}
		
		// Use this for initialization
		IEnumerator Start () {
			isTouch = true;
			upPosition = 0f;
			touchCount = 0;
			SoundManager.instance.musicSource.mute = true;
			ThumbanilImage = transform.GetChild(1).GetChild(0).GetComponent<Image>();
			// Waits until the end of the first frame, then advances once without a tap.
			yield return new WaitForEndOfFrame();
			NextTalk();
		}
		
		// Update is called once per frame
		void Update () {
		}

		public void NextTalk(){
			// isTouch is cleared for the length of each tween and set again only in
			// CompleteHandler, so taps made during movement are dropped.
			if(GameManager.instance.IsSplashEnded && isTouch){
				SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.TALK_TAP);
				isTouch = false;
				// While talks remain, each step scrolls one node. The thumbnail fades in at the
				// first talk flagged IsShowImage.
				if(touchCount < EventManager.instance.TalksClassList.Count){
					upPosition +=  Config.NODE_SIZE;
					if(EventManager.instance.TalksClassList[touchCount].IsShowImage && !ThumbanilImage.enabled){
						ThumbanilImage.enabled = true;
						StartCoroutine(ThumbanilTransEnabled());
					}
				}else if(touchCount < EventManager.instance.TalksClassList.Count + Config.MORE_NODE_COUNT){
					upPosition += Config.NODE_SIZE;
				}
				touchCount++;
				table = new Hashtable();
				table.Add("y", upPosition);
				table.Add("islocal", false);
				table.Add("time", TalkSpanSeccond);
				table.Add("delay", 0f);
				table.Add("easeType", "linear");
				// iTween calls CompleteHandler by name on this object when the move ends.
				table.Add("oncomplete", "CompleteHandler");
				table.Add("oncompletetarget", gameObject);
				iTween.MoveTo(TargetGameObject, table);
			}
		}

		void CompleteHandler(){
			// With 3 talks and MORE_NODE_COUNT 2, touchCount reaches 6 on the sixth advance (the
			// automatic one plus five taps). 6 > 5, so the conversation finishes.
			if(touchCount > EventManager.instance.TalksClassList.Count + Config.MORE_NODE_COUNT){
				if(EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.LEVEL_UP_TALK){
					EventManager.instance.EventStart(EventManager.EventTypeEnum.LEVEL_UP_FADE_IN);
					SoundManager.instance.musicSource.mute = false;
				}
				else if(EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.SETBACK_ITEM_TALK){
					EventManager.instance.EventStart(EventManager.EventTypeEnum.SETBACK_ITEM_RESULT);
				}else if(EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.TUTORIAL){
					// A fade canvas is created and EventManager's event is left as it is.
					UnityEngine.Object.Instantiate(FadeScreenCanvas, new Vector3(0f, 0f, 0f), Quaternion.identity);
				}else if(EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.FEVER){
					FeverManager.instance.EventStart(FeverManager.EventTypeEnum.TAP);
					EventManager.instance.DestroyEventCanvasInstance();
					SoundManager.instance.musicSource.mute = false;
				}else if(EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.MINI_GAME){
					MiniGameManager.instance.EventStart(MiniGameManager.EventTypeEnum.GAME_SELECT);
					EventManager.instance.DestroyEventCanvasInstance();
					SoundManager.instance.PlayMusic(SoundManager.MusicTypeEnum.QUIZ);
					SoundManager.instance.musicSource.mute = false;
				}else if(TutorialManager.instance.EventTypeVal == (int)TutorialManager.EventTypeEnum.MINI_GAME){
					UnityEngine.Object.Instantiate(FadeScreenCanvas, new Vector3(0f, 0f, 0f), Quaternion.identity);
				}else if(EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.FAKE_SETBACK_ITEM_TALK){
					EventManager.instance.EventEnd();
					SoundManager.instance.PlayMusic(SoundManager.MusicTypeEnum.MAIN);
					SoundManager.instance.musicSource.mute = false;
				}else if(EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.SETBACK_MINI_GAME_PROLOGUE || EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.SETBACK_ITEM_PROLOGUE){
					UnityEngine.Object.Instantiate(FadeScreenCanvas, new Vector3(0f, 0f, 0f), Quaternion.identity);
				}else{
					EventManager.instance.EventEnd();
					SoundManager.instance.PlayMusic(SoundManager.MusicTypeEnum.MAIN);
					SoundManager.instance.musicSource.mute = false;
				}
			}else {
				// The conversation isn't finished, so the next tap is accepted.
				isTouch = true;
			}
		}


		/// <summary>
		/// Ltime grows by deltaTime × 4, so the fade lasts about a quarter second (about 15 frames
		/// at 60 fps). The loop can stop below full opacity, so alpha is then set to 1.
		/// </summary>
		public	IEnumerator	ThumbanilTransEnabled () {
			float	LfadeAlpha = 0;
			float	Ltime = 0;
			float	LShowSpeed = 4;
			while(Ltime <= 1){
				LfadeAlpha = Mathf.Lerp(0, 1, Ltime);
				Ltime+= Time.deltaTime * LShowSpeed;
				ThumbanilImage.color = new Color(1f, 1f, 1f, LfadeAlpha);
				yield return 0;
			}
			ThumbanilImage.color = new Color(1f, 1f, 1f, 1f);
			yield break;
		}
	}
}
