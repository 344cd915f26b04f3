/*
 * Runs the mini-game flow as a singleton. EventStart records the current step, builds quiz and
 * talk data for TALK, and swaps in the canvas for that step; EventEnd tears it down and hands
 * control back to EventManager. It also keeps a play-count budget that refills one play per
 * Config.EXAM_EXCUTE_CURE_TIME seconds, up to Config.EXAM_EXCUTE_COUNT_LIMIT. A one-second
 * coroutine ticks the budget while the app runs, and Start and resume catch it up from elapsed
 * time. The count and refill seconds live in static fields mirrored to PlayerPrefs, so the last
 * saved values are read back after a restart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Solleren{

	/// <summary>
	/// ミニゲームの処理をするクラス
	/// </summary>
	public class MiniGameManager : MonoBehaviour {

		/// <summary>
		/// Set by the first Awake. Later copies destroy themselves, so the static state below is
		/// driven by one component.
		/// </summary>
		public static MiniGameManager instance;

		/// <summary>
		/// シリアライズオブジェクトのMiniGameCanvas
		/// </summary>
		[SerializeField]
		public Canvas[] MiniGameCanvases;

		/// <summary>
		/// MiniGameCanvaをインスタンス化して格納する
		/// </summary>
		private static Canvas MiniGameCanvasInstance;

		/// <summary>
		/// ゲームで設定された問題クラス
		/// </summary>
		public MiniGameClass MiniGameClassInstance;

		/// <summary>
		/// Holds the current EventTypeEnum value as an int. -1 means no mini-game step is open, and
		/// EventEnd checks this before doing anything.
		/// </summary>
		private static int eventTypeVal = -1;

		/// <summary>
		/// ゲーム終了で設定されたトランプクイズの正解数
		/// </summary>
		private static int examinationTrueCount;

		/// <summary>
		/// ゲーム終了で設定された主人公に対するキャラの偏差値
		/// </summary>
		private static double examinationDeviation;

		/// <summary>
		/// ゲーム終了で設定された偏差値の差を代入した確率のための変数
		/// </summary>
		private static int examinationRatio;

		/// <summary>
		/// ゲームをプレイできる回数
		/// </summary>
		private static int examExcuteCount;

		/// <summary>
		/// 回復した真数をキープするメンバ変数
		/// </summary>
		private static int examExcuteCuredSec;

		/// <summary>
		/// ゲーム回復がループしてるかのフラグ
		/// </summary>
		private static bool IsExamExcuteCure;

		/// <summary>
		/// 回復用のコルーチンのメンバ変数
		/// </summary>
		private IEnumerator examExcuteCureCoroutine;


		/// <summary>
		/// order名
		/// </summary>
		public enum EventTypeEnum
		{
			/// <summary>
			/// Values double as indexes into MiniGameCanvases in CreateMiniGameCanvasUI, so the
			/// array order must follow these numbers.
			/// </summary>
			TOP = 0,
			GAME_SELECT = 1,
			GAME_START = 2,
			GAME_EXAM_RESULT = 3,
			GAME_SUCCESS = 4,
			GAME_FAILURE = 5,
			GAME_STATUS_RESULT = 6,
			TALK = 7
		}

		void Awake()
		{
			if( instance != null )
			{
				Destroy( gameObject );
				return;
			}
			instance = this;
			
			// The refill coroutine object is only built here, not started. ExamExcuteCount's
			// setter starts it when the count is below the limit.
			examExcuteCureCoroutine = ExamExcuteCureCoroutine();
		}

		// Use this for initialization
		void Start()
		{
			// Elapsed whole seconds come from GameManager tick stamps. On a cold start they are
			// measured from the quit stamp; after a pause, from the pause stamp. For example, a
			// gap of 95,000,000,000 ticks divided by TicksPerSecond (10,000,000) gives 9,500
			// seconds.
			if( !GameManager.instance.IsPause )
			{
				long spanTime = ( GameManager.instance.OnAwakeTime - GameManager.instance.OnQuitTime ) / TimeSpan.TicksPerSecond;
				SetExamExcuteCureByTimeSpan( spanTime );
			}else{
				long spanTime = ( GameManager.instance.OnAwakeTime -
								GameManager.instance.OnPauseTime ) / TimeSpan.TicksPerSecond;
				SetExamExcuteCureByTimeSpan( spanTime );
			}
		}
		// Update is called once per frame
		void Update()
		{
			
		}

		void OnApplicationPause(bool isPause)
		{
			// Skipped while GameManager reports IsAwake. On pause the ticking coroutine is stopped
			// and only the refill seconds are written out, because the count is already saved by
			// its setter. On resume the pause-to-resume gap is credited.
			if( !GameManager.instance.IsAwake )
			{
				if( isPause )
				{
					StopCoroutine( examExcuteCureCoroutine );
					IsExamExcuteCure = false;
					
					PlayerPrefs.SetInt( "examExcuteCuredSec" , ExamExcuteCuredSec );
					PlayerPrefs.Save();
				}else{
					long spanTime = ( GameManager.instance.OnPauseAwakeTime -
									GameManager.instance.OnPauseTime ) / TimeSpan.TicksPerSecond;
					SetExamExcuteCureByTimeSpan( spanTime );
				}
			}
			
		}
		void OnApplicationQuit()
		{
			// Keeps the refill seconds so SetExamExcuteCureByTimeSpan can read them on the next
			// start.
			PlayerPrefs.SetInt( "examExcuteCuredSec" , ExamExcuteCuredSec );
		}

		
		/// <summary>
		/// 回復用のコルーチン
		/// </summary>
		/// <returns></returns>
		private IEnumerator ExamExcuteCureCoroutine()
		{
			// Adds one refill second per real second. Once the seconds reach
			// EXAM_EXCUTE_CURE_TIME, it zeroes them and adds one play. The flag is cleared before
			// ExamExcuteCount++ so the setter sees no refill running and, while still under the
			// limit, starts a fresh coroutine for the next play.
			IsExamExcuteCure = true;
			while( true )
			{
				// The check comes before the increment and the wait. With a cure time of 300, the
				// play is granted on the pass after the 300th one-second wait.
				if( Config.EXAM_EXCUTE_CURE_TIME <= ExamExcuteCuredSec )
				{
					IsExamExcuteCure = false;
					ExamExcuteCuredSec = 0;
					ExamExcuteCount++;
					break;
				}
				ExamExcuteCuredSec++;
				yield return new WaitForSeconds( 1 );
			}
		}
		
		
		/// <summary>
		/// 復帰した際に回復ゲージを計算して、残りをコルーチンで計算する。
		/// </summary>
		private void SetExamExcuteCureByTimeSpan( long spanTime )
		{
			// Rebuilds the budget from saved values plus offline time; a missing count defaults to
			// the limit, meaning full. Example with cure time 300 and limit 5: saved count 2,
			// saved seconds 100 and a span of 700 give 2 whole refills and 100 spare seconds. The
			// count becomes 4 and the seconds 200 with no carry, leaving 4 plays and 200 seconds
			// toward the next.
			int spanExamExcuteCuredSec = PlayerPrefs.GetInt( "examExcuteCuredSec" , 0 );
			int spanExamExcuteCount = PlayerPrefs.GetInt( "examExcuteCount" , Config.EXAM_EXCUTE_COUNT_LIMIT );
			
			int pauseCountByTimeSpan = ( int )( spanTime / Config.EXAM_EXCUTE_CURE_TIME );
			int pauseCuredSecByTimeSpan = ( int )( spanTime % Config.EXAM_EXCUTE_CURE_TIME );
			
			// A full budget gains nothing from elapsed time. Spare seconds are only added when the
			// whole refills left the count below the limit, and any carry past the cure time
			// becomes another play.
			if( spanExamExcuteCount < Config.EXAM_EXCUTE_COUNT_LIMIT )
			{
				spanExamExcuteCount += pauseCountByTimeSpan;
				if( spanExamExcuteCount < Config.EXAM_EXCUTE_COUNT_LIMIT )
				{
					spanExamExcuteCuredSec += pauseCuredSecByTimeSpan;
					
					int countSurplus = spanExamExcuteCuredSec / Config.EXAM_EXCUTE_CURE_TIME;
					int cureSecSurplus = spanExamExcuteCuredSec % Config.EXAM_EXCUTE_CURE_TIME;
					
					spanExamExcuteCount += countSurplus;
					spanExamExcuteCuredSec = cureSecSurplus;
				}
				// Clamp: a count of 4 plus 2 refills gives 6, which is cut to 5.
				if( spanExamExcuteCount >= Config.EXAM_EXCUTE_COUNT_LIMIT )
				{
					spanExamExcuteCount = Config.EXAM_EXCUTE_COUNT_LIMIT;
				}
			}
			// At the limit there is nothing to refill toward, so the partial seconds are dropped.
			if( spanExamExcuteCount >= Config.EXAM_EXCUTE_COUNT_LIMIT )
			{
				spanExamExcuteCuredSec = 0;
			}
			
			// Seconds are assigned before the count because the count setter may start the
			// coroutine, which continues from ExamExcuteCuredSec.
			ExamExcuteCuredSec = spanExamExcuteCuredSec;
			ExamExcuteCount = spanExamExcuteCount;
		}
		
		/// <summary>
		/// シリアライズオブジェクトに変数を設定する
		/// </summary>
		public int EventTypeVal
		{
			get { return eventTypeVal; }
			set { eventTypeVal = value; }
		}

		/// <summary>
		/// プレイヤーデータにゲーム回数を受け渡しする
		/// ゲーム回数が上限未満で回復中でなければコルーチンを起動
		/// 上限以上ならコルーチンを止める
		/// </summary>
		public int ExamExcuteCount
		{
			get { return examExcuteCount; }
			set
			{
				// Negative values are ignored. Below the limit with no refill running, any old
				// coroutine is stopped and a new one started. At or above the limit the refill
				// stops and its seconds reset to 0. Every accepted value is saved to PlayerPrefs
				// at once.
				if( value > -1 )
				{
					if( value < Config.EXAM_EXCUTE_COUNT_LIMIT && !IsExamExcuteCure )
					{
						StopCoroutine( examExcuteCureCoroutine );
						examExcuteCureCoroutine = ExamExcuteCureCoroutine();
						StartCoroutine( examExcuteCureCoroutine );
					}
					else
					if( value >= Config.EXAM_EXCUTE_COUNT_LIMIT )
					{
						StopCoroutine( examExcuteCureCoroutine );
						IsExamExcuteCure = false;
						ExamExcuteCuredSec = 0;
					}
					PlayerPrefs.SetInt( "examExcuteCount" , value );
					PlayerPrefs.Save();
					examExcuteCount = value;
				}
			}
		}
		
		/// <summary>
		/// プレイヤーデータに回復した真数を受け渡しする
		/// </summary>
		public int ExamExcuteCuredSec
		{
			get { return examExcuteCuredSec; }
			set { examExcuteCuredSec = value; }
		}

		/// <summary>
		/// プレイヤーデータにトランプクイズの正解数を受け渡しする
		/// </summary>
		public int ExaminationTrueCount
		{
			get { return examinationTrueCount; }
			set
			{
				// Ignores negative values, as do the two setters below. For the double, anything
				// above -1, such as -0.5, is still stored.
				if( value > -1 )
				{
					examinationTrueCount = value;
				}
			}
		}

		/// <summary>
		/// プレイヤーデータに偏差値差をタップした回数に与える受け渡しする
		/// </summary>
		public double ExaminationDeviation
		{
			get { return examinationDeviation; }
			set
			{
				if( value > -1 )
				{
					examinationDeviation = value;
				}
			}
		}

		/// <summary>
		/// プレイヤーデータに偏差値差から与えた分母を受け渡しする
		/// </summary>
		public int ExaminationRatio
		{
			get { return examinationRatio; }
			set
			{
				if( value > -1 )
				{
					examinationRatio = value;
				}
				
			}
		}


		/// <summary>
		/// イベント開始メソッド
		/// </summary>
		/// <param name="type"></param>
		public void EventStart(EventTypeEnum type)
		{
			// Records the step first, then does step-specific setup. On TOP an unfinished tutorial
			// is hidden and moved to its MINI_GAME step. On TALK the quiz and talk data are built,
			// which must happen before CreateMiniGameCanvasUI because its TALK branch reads
			// MiniGameClassInstance.Tag.
			if( ( int ) type > -1 )
			{
				EventTypeVal = ( int ) type;
				
				switch( type ) {

					case EventTypeEnum.TOP:
						if( !TutorialManager.instance.IsTutorialEnded )
						{
							TutorialManager.instance.SwitchTutorialVisible( false );
							TutorialManager.instance.EventStart( TutorialManager.EventTypeEnum.MINI_GAME );
						}
						break;
					case EventTypeEnum.TALK:
						InitUniversity();
						break;
				}
				CreateMiniGameCanvasUI( type );
			}
		}

		/// <summary>
		/// イベント終了メソッド
		/// 終了時にstatus画面から帰還する
		/// </summary>
		public void EventEnd()
		{
			// Only acts while a step is open, and the switch cases do nothing. After refreshing
			// floor headers and removing the canvas, it returns control to EventManager and resets
			// the step to -1, so a second call does nothing.
			if( EventTypeVal > -1 ) {

				switch( EventTypeVal) {

					case (int)EventTypeEnum.TOP:
						break;
					case (int)EventTypeEnum.GAME_SUCCESS:
						break;
					case (int)EventTypeEnum.GAME_STATUS_RESULT:
						break;

				}
				FloorManager.instance.RefreshFloorHeaderAll();

				RemoveMiniGameCanvasUI();
				EventManager.instance.EventEnd();
				EventTypeVal = -1;
			}
		}

		/// <summary>
		/// int型の引数に対応するMiniGameCanvasUIを生成する関数
		/// </summary>
		/// <param name="type"></param>
		private void CreateMiniGameCanvasUI(EventTypeEnum type)
		{
			// Clears the previous step's canvas first so only one is alive. GAME_STATUS_RESULT
			// uses EventManager's canvas. TALK shows the quiz character through EventManager's
			// talk view without instantiating a canvas here. Every other value indexes
			// MiniGameCanvases directly.
			RemoveMiniGameCanvasUI();
			
			if( type == MiniGameManager.EventTypeEnum.GAME_STATUS_RESULT )
			{
				MiniGameCanvasInstance = Instantiate( EventManager.instance.SetbackStatusCanvas, new Vector3( 0, 0 , 0 ), Quaternion.identity) as Canvas;
			}
			else
			if( type == MiniGameManager.EventTypeEnum.TALK )
			{
				EventManager.instance.TalkThumbnailBigCharacterObject.GetComponent<Image>().sprite = LoadData.LoadUniversityCharacter( MiniGameClassInstance.Tag );
				EventManager.instance.InitTalkEvent( EventManager.instance.TalkThumbnailBigCharacterObject );
			}

			else
			{
				MiniGameCanvasInstance = Instantiate(MiniGameCanvases[(int)type], new Vector3(0, 0, 0), Quaternion.identity) as Canvas;
			}
		}

		/// <summary>
		/// MiniGameCanvaUIを消去する関数
		/// </summary>
		private void RemoveMiniGameCanvasUI()
		{
			if (MiniGameCanvasInstance != null) {
				Destroy (MiniGameCanvasInstance.gameObject);
			}
		}
		
		/// <summary>
		/// ミニゲーム開始時にCreateするメソッド
		/// </summary>
		private void InitUniversity()
		{
			// Builds a fresh MiniGameClass. It picks one owned university tag, draws up to four
			// questions with up to four answers each from MiniGameExamination, and queues one
			// random talk from MiniGameTalk into EventManager.
			ThirdPartyManager.instance.HideBannerAd();
			
			MiniGameClassInstance = null;
			List<string> universityTagList = new List<string>();
			List<string> universityPassingTagList = new List<string>();
			
			var MiniGameExaminationJsonList = LoadData.LoadJson("MiniGameExamination");
			var universitiesJsonList = LoadData.LoadJson("universities");
			// The pass threshold is the ratio in the fourth entry of universities.ratios. A
			// university counts as already passed only if it has been succeeded before and its
			// Ratio is at least this value.
			int passingRatio = ( int ) universitiesJsonList["ratios"][3]["ratio"].Get<long>();
			
			foreach (string key in StoreManager.instance.UniversityDictionary.Keys) {
				UniversityClass universityClass = StoreManager.instance.UniversityDictionary[key];
				if ( universityClass.IsHaveTag ) {
					if ( universityClass.IsSuccessExperienced && passingRatio <= universityClass.Ratio )
					{
						universityPassingTagList.Add( universityClass.Tag );
					}
					else {
						universityTagList.Add( universityClass.Tag );
					}
				}
			}

			string tagName = string.Empty;
			
			// Universities not yet passed are preferred; passed ones are drawn from only when
			// every owned tag is passed. Random.Range with ints excludes the upper bound, so the
			// index runs from 0 to Count-1.
			if( universityTagList.Count > 0 ) {
				int universityTagRondom = UnityEngine.Random.Range( 0 , universityTagList.Count);
				tagName = universityTagList [universityTagRondom];
			}else{
				int universityRondom = UnityEngine.Random.Range( 0 , universityPassingTagList.Count);
				tagName = universityPassingTagList[universityRondom];
			}
			
			JsonNode MiniGameExaminationJson = MiniGameExaminationJsonList[tagName];
			
			MiniGameClassInstance = new MiniGameClass( tagName );
			
			List<ExaminationClass> examinationClassList = new List<ExaminationClass>();
			
			int examinationCount = MiniGameExaminationJson[ "examinations" ].Count;
			System.Random rnd = new System.Random();
			
			// Shuffles the indexes by swapping a random slot with slot 0, once per element. The
			// first questionCount entries of the result pick the questions, so 6 examinations
			// yield 4 distinct indexes.
			int[] examinationRandoms = new int[examinationCount];
			for (int i = 0; i < examinationRandoms.Length; i++)
		    {
		        examinationRandoms[i] = i;
		    }
			for (int i = 0; i < examinationRandoms.Length; i++)
			{
			    int randomIndex = rnd.Next(examinationCount);
			    int randomSuf = examinationRandoms[randomIndex];
			    examinationRandoms[randomIndex] = examinationRandoms[0];
			    examinationRandoms[0] = randomSuf;
			}

			// Caps the quiz at four questions; with fewer examinations, all of them are used.
			int questionCount = ( examinationCount >= 4 ) ? 4 : examinationCount;

			for( int i = 0 ; i < questionCount ; i++ )
			{
				string question = MiniGameExaminationJson[ "examinations" ][examinationRandoms[i]]["question"].Get<string>();

				ExaminationClass examinationClass = new ExaminationClass( question );

				List<AnswerClass> answerClassList = new List<AnswerClass>();

				int answerCount = MiniGameExaminationJson[ "examinations" ][examinationRandoms[i]]["answers"].Count;
				int[] answerRandoms = new int[answerCount];
				for (int j = 0; j < answerRandoms.Length; j++)
				{
					answerRandoms[j] = j;
				}
				for (int j = 0; j < answerRandoms.Length; j++)
				{
					int randomIndex = rnd.Next( answerCount );
					int randomSuf = answerRandoms[ randomIndex ];
					answerRandoms[ randomIndex ] = answerRandoms[ 0] ;
					answerRandoms[0] = randomSuf;
				}

				// Answers are shuffled the same way and capped at four, so the correct answer's
				// position varies between plays.
				int answerMaxCount = answerCount >= 4 ? 4 : answerCount;

				for (int j = 0; j < answerMaxCount; j++)
				{
					var answerJson = MiniGameExaminationJson[ "examinations" ][ examinationRandoms[i] ][ "answers" ][ answerRandoms[j] ];
					string answer = answerJson["answer"].Get<string>();
					AnswerClass answerClass = new AnswerClass( answer );
					answerClass.AnswerResult = Convert.ToBoolean( answerJson[ "answerResult" ].Get<string>() );
					answerClass.Ratio = ( int ) answerJson[ "ratio" ].Get<long>();
					// answerResult and deviation are stored as strings in the JSON. Deviation is
					// parsed with the invariant culture so a value like "52.5" reads the same
					// under any device locale.
					answerClass.Deviation = double.Parse( answerJson[ "deviation" ].Get<string>(), System.Globalization.CultureInfo.InvariantCulture );
					answerClassList.Add( answerClass );
				}

				examinationClass.AnswerClassList = answerClassList;

				examinationClassList.Add( examinationClass );

			}

				MiniGameClassInstance.ExaminationClassList = examinationClassList;

			var MiniGameJson = LoadData.LoadJson( "MiniGameTalk" );

			// The talk list is replaced, not appended to, before InitTalkList fills it from the
			// chosen talk.
			EventManager.instance.TalksClassList = new List<TalkClass>();


			int talksCount = MiniGameJson[ tagName ][ "talks" ].Count;

			// One talk entry for the chosen tag is picked at random, with an index from 0 to
			// talksCount-1.
			int talkNumber = UnityEngine.Random.Range( 0 , talksCount);
			var talkJson = MiniGameJson [ tagName ] [ "talks" ] [ talkNumber ]["talk"];

				EventManager.instance.InitTalkList( talkJson );
		}
		
	}
}
