/*
 * Runs the startup order, records app lifecycle times and controls when input is allowed, through
 * a single scene-wide instance. The Start coroutine fixes frame rate and portrait orientation,
 * then builds the floor and player through StartGame. It clears IsAwake after the first frame and
 * sets IsSplashEnded once the splash time has passed, which FloorManager's button handlers check.
 * Pause and quit write their times and the pause flag to PlayerPrefs, and ItemManager reads them
 * to learn how long the app was away. GameOver resets the player to level 0 and rebuilds the
 * floor.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Solleren{
	/// <summary>
	/// ゲーム全般制御用のクラスです。継承はMonoBehaviourを忘れないように
	/// </summary>
	public class GameManager : MonoBehaviour {
		#region public Field
		public static GameManager instance = null;
		#endregion

		#region private Field

		/// <summary>
		/// Times are DateTime.Now ticks. Pause and quit times are kept in PlayerPrefs through their
		/// properties, while awake and resume times stay in memory only.
		/// </summary>
		private static long onAwakeTime;
		private static long onPauseTime;
		private static long onPauseAwakeTime;
		private static long onQuitTime;

		/// <summary>
		/// True from Awake until the end of the first frame; lifecycle handlers skip their work
		/// while it is set.
		/// </summary>
		private static bool isAwake;
		private static bool isSplashEnded;

		#endregion
		#region Unity Callback
		//初期化
		void Awake() {
			if (instance != null) {
				Destroy(gameObject);
				return;
			}
			instance = this;

			IsAwake = true;
			IsSplashEnded = false;
			onAwakeTime = DateTime.Now.Ticks;
		}

        // Use this for initialization
        IEnumerator Start() {
            //アプリ起動後の初期設定
			Application.targetFrameRate = Config.TARGET_FRAME_RATE;
			Screen.orientation = ScreenOrientation.Portrait;

            //初期化を行う
			InitData();
			InitManager();
			//サウンド
			SoundManager.instance.musicSource.mute = false;
			//ゲームスタート
			StartGame();
            //IsAwakeは一瞬しか使われない
            yield return new WaitForEndOfFrame();
			// From this point on, pause events are recorded. IsPause is reset in PlayerPrefs,
			// which may still hold the value from a previous session.
			IsAwake = false;
			IsPause = false;
			//スプラッシュ終了時間
			yield return new WaitForSeconds(Config.UNITY_SPLASH_TIME);
			// The setter only moves from false to true, so this stays true for the rest of the
			// run.
			IsSplashEnded = true;
		}

        // Update is called once per frame
        void Update (){
		}

		/// <summary> Android の Pause 対応処理</summary>
		void OnApplicationPause(bool isPause){
			// Pause events that arrive during the startup frame are ignored.
			if (!IsAwake){
				IsPause = isPause;
				if (isPause){
					// The pause time is persisted, and Save forces PlayerPrefs to be written while
					// the app is backgrounded.
					OnPauseTime = DateTime.Now.Ticks;
					//強制的にSave
					PlayerPrefs.Save ();
				}else{
					// The resume time stays in memory; ItemManager subtracts OnPauseTime from it
					// to get the time spent away.
					OnPauseAwakeTime = DateTime.Now.Ticks;
				}
			}
		}

		/// <summary> Android の Quit 対応処理</summary>
		void OnApplicationQuit(){
			IsPause = false;
			OnQuitTime = DateTime.Now.Ticks;
			//強制的にSave
			PlayerPrefs.Save ();
		}
		#endregion

		#region Init Method
		/// <summary>
		/// モデルデータなどを初期化するメソッド
		/// このメソッド内で初期化するインスタンスは． 参照系で扱うこと
		/// </summary>
		void InitData() {
		}

		/// <summary>
		/// マネージャー類を初期化するメソッドです。
		/// このメソッド内で初期化するインスタンスは， コード内で使用しないこと
		/// </summary>
		void InitManager() {
		}

		/// <summary>
		/// Order matters: the background comes first, then the canvas, then the header refresh,
		/// which needs the canvas texts cached, then the player.
		/// </summary>
		void StartGame() {
			//ゲーム開始時にも背景初期化
			FloorManager.instance.FloorSetup(FloorManager.EventTypeEnum.HOME);
			FloorManager.instance.InitFloorCanvas();
			FloorManager.instance.RefreshFloorHeaderAll();
			PlayerManager.instance.InitPlayer();
		}

		public void GameOver() {
			// MaxDeviation takes the deviation reached at game over. Current and previous
			// deviation both become level 0's base value, so the header count-up loop is skipped.
			PlayerManager.instance.PlayerStatus.Level = 0;
			PlayerManager.instance.PlayerStatus.DeadCount++;
			PlayerManager.instance.PlayerStatus.MaxDeviation = PlayerManager.instance.PlayerStatus.CurrentDeviation;
			PlayerManager.instance.PlayerStatus.CurrentDeviation = PlayerManager.instance.CharacterDictionary[PlayerManager.instance.PlayerStatus.Level].Deviation;
			PlayerManager.instance.PlayerStatus.PreviousDeviation = PlayerManager.instance.CharacterDictionary[PlayerManager.instance.PlayerStatus.Level].Deviation;
			// The bonus adds up over every game over.
			PlayerManager.instance.PlayerStatus.DeviationBonus += Config.RATIO_BONUS;

			FloorManager.instance.FloorSetup(FloorManager.EventTypeEnum.HOME);
			PlayerManager.instance.InitPlayer();
			FloorManager.instance.RefreshFloorHeaderAll();
		}
		#endregion

		#region getter and setter

		#region isAwake
		public bool IsAwake {
			get { return isAwake; }
			set { isAwake = value; }
		}
		#endregion

		#region isPause
		public bool IsPause {
			// Stored as "True" or "False"; bool.Parse accepts either case, and the default is
			// "false".
			set { PlayerPrefs.SetString("IsPause", value.ToString()); }
			get {
				return bool.Parse(PlayerPrefs.GetString("IsPause", "false"));
			}
		}
		#endregion

		#region isSplashEnded
		public bool IsSplashEnded {
			get { return isSplashEnded; }
			set {
				// Once true, later assignments are ignored, so the flag cannot be reset.
				if (!isSplashEnded && value) {
					isSplashEnded = value;
				}
			}
		}
		#endregion

		#region OnAwakeTime
		public long OnAwakeTime {
			get { return onAwakeTime; }
			set { onAwakeTime = value; }
		}
		#endregion

		#region onPauseTime
		public long OnPauseTime {
			get {
				// Read from PlayerPrefs on every get, defaulting to 0 when nothing is stored.
				onPauseTime = long.Parse(PlayerPrefs.GetString("OnPauseTime", "0"));
				return onPauseTime;
			}
			set {
				PlayerPrefs.SetString("OnPauseTime", value.ToString());
				onPauseTime = value;
			}
		}
		#endregion

		#region onPauseAwakeTime
		public long OnPauseAwakeTime {
			get { return onPauseAwakeTime; }
			set { onPauseAwakeTime = value; }
		}
		#endregion

		#region OnQuitTime
		public long OnQuitTime {
			get {
				// When no quit time is stored, the default is the current time. ItemManager's span
				// since quit is then zero or negative, so no catch-up items are spawned on first
				// launch.
				onQuitTime = long.Parse(PlayerPrefs.GetString("OnQuitTime", DateTime.Now.Ticks.ToString()));
				return onQuitTime;
			}
			set {
				PlayerPrefs.SetString("OnQuitTime", value.ToString());
				onQuitTime = value;
			}
		}
		#endregion

		#endregion
	}
}
