/*
 * Holds game-wide settings as public static fields: build flags, timing and probability values,
 * store and social links, leaderboard IDs and screen-derived sizes. The fields are neither const
 * nor readonly, so any code can reassign them at runtime. Values built from Screen.width or
 * Screen.height are computed once, when the class is first used, and keep those numbers if the
 * screen size changes later.
 */
using UnityEngine;

namespace Solleren {
	public static class Config
	{
		// ***********************
		// リリースは必ずtrue
		// ***********************
		public static bool IS_PRODUCTION = true;

		// ***********************
		// リリース前は必ず更新
		// ***********************
		public static string APP_VERSION = "1.1.0";
		
		// UnityのSplashで指定された時間
		public static float UNITY_SPLASH_TIME = 3.0f;
		
		/// <summary>
		/// Assigning this field alone changes no frame rate; it is a plain value for other code to
		/// read.
		/// </summary>
		public static int TARGET_FRAME_RATE = 20;

		// 画像バリエーション補正値
		public static int RATIO_BONUS = 15;

		// フォントのサイズ
		// Residentサイズ(15, 16, 18, 21, 23, 26, 30)×width
		public static int FONT_SIZE_13 = (int)(Screen.width / 23.5f);
		/// <summary>
		/// Integer division truncates: on a 640-pixel-wide screen this gives 32, FONT_SIZE_16 gives
		/// 33 and FONT_SIZE_18 gives 37.
		/// </summary>
		public static int FONT_SIZE_15 = Screen.width / 20;
		public static int FONT_SIZE_16 = Screen.width / 19;
		public static int FONT_SIZE_18 = Screen.width / 17;
		/// <summary>
		/// Fractional divisors need float division and an int cast; at 640 pixels wide, 640 / 15.2
		/// is about 42.1 and becomes 42.
		/// </summary>
		public static int FONT_SIZE_20 = (int)(Screen.width / 15.2f);		
		public static int FONT_SIZE_21 = (int)(Screen.width / 14.52f);
		public static int FONT_SIZE_23 = (int)(Screen.width / 13.3f);
		public static int FONT_SIZE_24 = (int)(Screen.width / 12.7f);
		public static int FONT_SIZE_26 = (int)(Screen.width / 12f);
		public static int FONT_SIZE_27 = (int)(Screen.width / 11.29f);
		/// <summary>
		/// At 640 wide this is 640 / 10.1, about 63.4, truncated to 63. NODE_SIZE below follows
		/// Screen.height the same way: at 1136 pixels it is about 139.2, and START_POSITION, five
		/// node sizes below zero, is about -695.8.
		/// </summary>
		public static int FONT_SIZE_30 = (int)(Screen.width / 10.1f);
		// Nodeサイズ
		public static float NODE_SIZE = Screen.height * 0.1225f;

		// 開始位置
		public static float START_POSITION = -NODE_SIZE * 5f;

		// Nodeの追加数
		public static int MORE_NODE_COUNT = 2;

		// Character表示制限(X軸)
		public static float DISPLAY_LIMIT_MIN_X = 0.1f;
		public static float DISPLAY_LIMIT_MAX_X = 0.9f;

		// Character表示制限(Y軸)
		public static float DISPLAY_LIMIT_MIN_Y = 0.43f;
		public static float DISPLAY_LIMIT_MAX_Y = 0.67f;

		// 右に抜けた人のX軸
		public static float PLAYER_FADE_OUT_X = 1.2f;
		
		// 透明度
		public static float PLAYER_FADE_ALPHA = 0.25f;

		// 症状改善になっている時の倍減期間
		public static float[] CURE_FEVER_SPAN_TIME = {240.0f, 360.0f};

		// 症状改善になっている時に生成されるアイテム
		public static int[] INSTANTIATE_FEVER_ITEM_COUNT = {24, 32};

		// 症状改善になっている時に生成されるアイテムの感覚
		public static float INSTANTIATE_FEVER_ITEM_SPAN_TIME = 0.8f;

		// 数値の上限
		public static double DEVIATION_LIMIT = 99999999999.0;
		
		// 看板の連続実行の限界
		public static int EXAM_EXCUTE_COUNT_LIMIT = 3;

		// 看板回復の時間
		public static int EXAM_EXCUTE_CURE_TIME = 45 * 60;

		// Weiet共通URL
		public static string BASE_URL = "http://studyapp.example/k/json/";

		// iOS用のAppStoreへ飛ぶURL
		public static string IOS_APP_STOR_URL = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=YOUR_IOS_APP_ID";

		// Android用のPlayStoreへ飛ぶURL
		public static string  ANDROID_PLAY_STOR_URL = "market://details?id=com.example.studyapp";
		
		// Twitter公式アカウントへ飛ぶURL
		public static string OFFICIAL_TWITTER_ACCOUNT = "twitter://user?screen_name=studyapp_official";
		
		// レビュー出現時間
		public static int REVIEW_TIME = 12;
		
		// フィーバー・ブーストシェア出現までの時間
		public static int INCENTIVE_FEVER_SHARE_TIME = 6 * 60 * 60;
		
		// じどり看板回復時間短縮シェア出現までの時間
		public static int INCENTIVE_JIDORI_EXAM_CURE_SHARE_TIME = 6 * 60 * 60;
		
		// 通常回復時間短縮シェア出現までの時間
		public static int INCENTIVE_EXAM_CURE_SHARE_TIME = 6 * 60 * 60;

        // アイテム発生頻度
        public static float[] INSTANTIATE_ITEM_TIME = {5.0f, 9.0f};

        // EVENTアイテムが出現する割合(分母)
        public static int ITEM_EVENT_ACTIONE_PERCENT = 1;

        // プレイヤータップ時に出現するアイテム
        public static int PLAYER_TAP_INSTANTIATE_ITEM_COUNT = 30;

        // EVENTプレイヤータップが発生する割合(確率)
        public static float PLAYER_TAP_EVENT_ACTIONE_PERCENT = 0.05f;

        // EVENTカメラタップが発生する割合(確立)
        public static int CAMERA_TAP_EVENT_ACTIONE_PERCENT = 1;

        // EVENTIntersitial広告が発生する割合(確立)
        public static float INTERSTITIAL_EVENT_PERCENT = 0.5f;

        // Intersitialの呼び出し間隔
        public static float INTERSTITIAL_SPAN_TIME = 0.5f;
        
        // iOS LeaderBoard数値表示用のID
        public static string IOS_LEADER_BOARD_ID = "YOUR_IOS_LEADERBOARD_ID";

        // Android LeaderBoard数値表示用のID
        public static string ANDROID_LEADER_BOARD_ID = "YOUR_ANDROID_LEADERBOARD_ID";

        // AppleReview予定日
        public static System.DateTime APPLE_REVIEW_DAY = new System.DateTime(2015, 9, 15, 6, 0, 0);
	}
}
