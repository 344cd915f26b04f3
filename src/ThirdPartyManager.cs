/*
 * Sets up the push and ad services: GrowthPush notifications and Nend banner, icon and
 * interstitial ads. Awake registers the singleton, initialises GrowthPush and clears the badge.
 * The Start coroutine hides every banner, writes two local HTML pages for the icon ads if they are
 * missing, attaches web views that load them and loads the interstitial. After the splash delay it
 * shows the banner and icons, then schedules an interstitial. SwitchBannerAd and HideBannerAd
 * share static state recording which banner is showing. The show paths for banners, icons and
 * interstitials each check TutorialManager.instance.IsTutorialEnded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using NendUnityPlugin.AD;

namespace Solleren
{
    public class ThirdPartyManager : MonoBehaviour
    {
        // ここでよく使う値などをセットする

        // インスタンス生成
        public static ThirdPartyManager instance;

        // 定数未指定
        private const int DEFOULT_TYPE = -1;

        // Application
        // 申請中はbuildして実機で確認する
        public int GrowthPushApplicationId = 0;
        /// <summary>
        /// These settings and the application id above are passed unchanged to
        /// GrowthPush.Initialize in Awake, so they must be set in the Inspector before the object
        /// wakes.
        /// </summary>
        public string GrowthPushSecret = "YOUR_GROWTHPUSH_SECRET";
        public GrowthPush.Environment GrowthPushEnvironment = GrowthPush.Environment.Production;
        public string GrowthPushSenderId = "YOUR_GROWTHPUSH_SENDER_ID";
        public bool GrowthPushDebug = false;

        // Nend
        // Banner
        public NendAdBanner TopNendAdBanner;
        /// <summary>
        /// SwitchBannerAd shows one of these four banners and hides the other three, and
        /// HideBannerAd hides all four. Every switch calls Show or Hide on each of them, so all
        /// four must be assigned.
        /// </summary>
        public NendAdBanner MiniGameNendAdBanner;
        public NendAdBanner DiaryNendAdBanner;
        public NendAdBanner StoreNendAdBanner;

        // Banner表示タイプ
        private static int BannerType = DEFOULT_TYPE;

        // 最初だけ表示するためのチェックフラグ用のフラグ管理
        private static bool IsShowBannerAd = false;

        // バナー広告のサイズ
        // 現状ゲーム側に反映できないため320*50固定
        public int BANNER_AD_WIDTH = 320;
        public int BANNER_AD_HIEGHT = 50;

        // バナー広告用ID
        public string NendSiteIosID = "YOUR_NEND_SITE_ID_IOS";
        public string NendSpotIosID = "YOUR_NEND_SPOT_ID_IOS";
        public string NendSiteAndroidID = "YOUR_NEND_SITE_ID_ANDROID";
        public string NendSpotAndroidID = "YOUR_NEND_SPOT_ID_ANDROID";

        // Icon
        public GameObject IconTopGameObject;
        public GameObject IconBottomGameObject;

        private static string WebViewTopFilePath = "";
        private static string WebViewBottomFilePath = "";

        /// <summary>
        /// Created by InitIconAd; ShowIconAd and HideIconAd dereference these, so InitIconAd must
        /// run before either of them.
        /// </summary>
        private static WebViewObject WebViewIconTopObject;
        private static WebViewObject WebViewIconBottomObject;

        // インタースティシャル広告
        public GameObject NendAdInterstitialGameObject;

        public string NendAdInstIosApiKey = "YOUR_NEND_INTERSTITIAL_API_KEY_IOS";
        public string NendAdInstIosSpotId = "YOUR_NEND_INTERSTITIAL_SPOT_ID_IOS";
        /// <summary>
        /// The Android key and spot id are passed to NendAdInterstitial.Instance.Load in Start.
        /// </summary>
        public string NendAdInstAndroidApiKey = "YOUR_NEND_INTERSTITIAL_API_KEY_ANDROID";
        public string NendAdInstAndroidSpotId = "YOUR_NEND_INTERSTITIAL_SPOT_ID_ANDROID";

        /// ライフサイクルメソッド

        // Awakeの時点でStart前にセットしておきたい場合
        private void Awake()
        {
            // A duplicate destroys itself before initialising anything, so GrowthPush is set up
            // only by the first instance.
            if (instance != null)
            {
                // インスタンスが既に生成されていた場合は破棄
                Destroy(gameObject);
                return;
            }

            instance = this;

            // GrowthPushセット
            GrowthPush.Initialize(GrowthPushApplicationId, GrowthPushSecret, GrowthPushEnvironment, GrowthPushDebug, GrowthPushSenderId);
            // The event and device tags are sent after Initialize above, which they follow in this
            // method.
            GrowthPush.TrackEvent("Launch");
            GrowthPush.SetDeviceTags();

            // アイコンを消し忘れた際用
            GrowthPush.ClearBadge();
        }

        // Use this for initialization
        private IEnumerator Start()
        {
            // バナー広告を非表示
            HideBannerAd();

            // Nend用HTML生成
            string siteId = NendSiteAndroidID;
            // Both HTML pages embed these Android site and spot ids, and the pages are written and
            // loaded on every platform.
            string spotId = NendSpotAndroidID;

            // 上
            WebViewTopFilePath = Path.Combine(Application.persistentDataPath, "icon_top_nend.html");
            // The page is written only when the file is absent. Changes to the ids or markup here
            // therefore do not reach a device that already has the file until the file is deleted.
            if (!File.Exists(WebViewTopFilePath))
            {
                // Passing false overwrites the file instead of appending to it.
                using (StreamWriter writer = new StreamWriter(WebViewTopFilePath, false))
                {
                    writer.Write("<!doctype html>\n" +
                                        "\t\t\t\t\t<html>\n" +
                                        "\t\t\t\t\t<head>\n" +
                                        "\t\t\t\t\t<base target=\"_top\">\n" +
                                        "\t\t\t\t\t<style type=\"text/css\">\n" +
                                        "\t\t\t\t\tbody, iframe { margin: 0; padding: 0; allowtransparency:true; background-color: transparent;};\n" +
                                        "\t\t\t\t\t</style>\n" +
                                        "\t\t\t\t\t</head>\n" +
                                        "\t\t\t\t\t<body>\n" +
                                        "\t\t\t\t\t<!-- Nend for SmartPhone client script -->\n" +
                                        "\t\t\t\t\t<script type=\"text/javascript\">\n" +
                                        "\t\t\t\t\t\tvar nend_params = {\"media\":YOUR_NEND_MEDIA_ID,\"site\":" + siteId + ",\"spot\":" + spotId + ",\"type\":1,\"oriented\":1,\"ad_num\":1,\"space\":2,\"align\":2,\"tdisplay\":2,\"tcolor\":\"%23000000\",\"width\":57,\"height\":57};\n" +
                                        "\t\t\t\t\t</script>\n" +
                                        "\t\t\t\t\t<script type=\"text/javascript\" src=\"https://js1.nend.net/js/nendAdLoader.js\"></script>\n" +
                                        "\t\t\t\t\t</body>\n" +
                                        "\t\t\t\t\t</html>");
                    writer.Close();
                }
            }

            // 下
            WebViewBottomFilePath = Path.Combine(Application.persistentDataPath, "icon_bottom_nend.html");
            // The bottom page has the same content as the top page and differs only in its file
            // name and the web view that shows it.
            if (!File.Exists(WebViewBottomFilePath))
            {
                using (StreamWriter writer = new StreamWriter(WebViewBottomFilePath, false))
                {
                    writer.Write("<!doctype html>\n" +
                                        "\t\t\t\t\t<html>\n" +
                                        "\t\t\t\t\t<head>\n" +
                                        "\t\t\t\t\t<base target=\"_top\">\n" +
                                        "\t\t\t\t\t<style type=\"text/css\">\n" +
                                        "\t\t\t\t\tbody, iframe { margin: 0; padding: 0; allowtransparency:true; background-color: transparent;};\n" +
                                        "\t\t\t\t\t</style>\n" +
                                        "\t\t\t\t\t</head>\n" +
                                        "\t\t\t\t\t<body>\n" +
                                        "\t\t\t\t\t<!-- Nend for SmartPhone client script -->\n" +
                                        "\t\t\t\t\t<script type=\"text/javascript\">\n" +
                                        "\t\t\t\t\t\tvar nend_params = {\"media\":YOUR_NEND_MEDIA_ID,\"site\":" + siteId + ",\"spot\":" + spotId + ",\"type\":1,\"oriented\":1,\"ad_num\":1,\"space\":2,\"align\":2,\"tdisplay\":2,\"tcolor\":\"%23000000\",\"width\":57,\"height\":57};\n" +
                                        "\t\t\t\t\t</script>\n" +
                                        "\t\t\t\t\t<script type=\"text/javascript\" src=\"https://js1.nend.net/js/nendAdLoader.js\"></script>\n" +
                                        "\t\t\t\t\t</body>\n" +
                                        "\t\t\t\t\t</html>");
                    writer.Close();
                }
            }

            // アイコン有効化
            InitIconAd();

            // インタースティシャル
            Instantiate(NendAdInterstitialGameObject, new Vector3(0, 0, 0), Quaternion.identity);

            // Loading starts here, well before WaiteShowInterstitial shows the ad.
            NendAdInterstitial.Instance.Load (NendAdInstAndroidApiKey, NendAdInstAndroidSpotId);

            // スプラッシュ移行後にバナー・アイコン表示
            yield return new WaitForSeconds(Config.UNITY_SPLASH_TIME);

            // 表示処理
            SwitchBannerAd();
            // With no argument, SwitchBannerAd picks the top banner, or hides every banner while
            // the tutorial is running.
            ShowIconAd();

            // インタースティシャル
            yield return new WaitForSeconds(Config.INTERSTITIAL_SPAN_TIME);
            // The waits add up. For example, with a splash time of 3 seconds and a span of 10
            // seconds, the banner appears at 3 seconds. This yield ends at 13 seconds, and
            // WaiteShowInterstitial waits its own span, so the first interstitial shows at 23
            // seconds.
            WaiteShowInterstitial ();
        }

        // Update is called once per frame
        private void Update()
        {

        }

        // ポーズ時
        private void OnApplicationPause(bool isPause)
        {
            // Pause handling is skipped while GameManager.instance.IsAwake is true. Otherwise each
            // resume schedules an interstitial and clears the app icon badge, and pausing does
            // nothing.
            if (!GameManager.instance.IsAwake)
            {
                if (isPause)
                {
                    // ポーズ以降の処理無し
                }
                else
                {
                    WaiteShowInterstitial();
                    GrowthPush.ClearBadge();
                }
            }
        }

        // 終了処理
        private void OnApplicationQuit()
        {

        }

        /// パブリックメソッド

        // AD表示切り替え
        public void SwitchBannerAd(int type = DEFOULT_TYPE)
        {
            // A second request for the banner already on screen returns early. After HideBannerAd,
            // IsShowBannerAd is false, so the same type is applied again.
            if (BannerType == type && IsShowBannerAd)
            {
                // 同じ広告の場合で広告を表示している場合は処理をしない
                return;
            }

            // -1 and the three EventManager values share one branch; any other type hides every
            // banner and resets the state.
            switch (type)
            {
                case DEFOULT_TYPE:
                case (int)EventManager.EventTypeEnum.MINI_GAME:
                case (int)EventManager.EventTypeEnum.PREPARE_STORE:
                case (int)EventManager.EventTypeEnum.DIARY:

                    if (TutorialManager.instance.IsTutorialEnded)
                    {
                        // MINI_GAME, DIARY and PREPARE_STORE each show their own banner, and -1
                        // falls to the top banner; each case hides the other three.
                        if (type == (int)EventManager.EventTypeEnum.MINI_GAME)
                        {
                            // ミニゲーム
                            MiniGameNendAdBanner.Show();
                            TopNendAdBanner.Hide();
                            DiaryNendAdBanner.Hide();
                            StoreNendAdBanner.Hide();
                        }
                        else if (type == (int)EventManager.EventTypeEnum.DIARY)
                        {
                            // 日記
                            DiaryNendAdBanner.Show();
                            TopNendAdBanner.Hide();
                            MiniGameNendAdBanner.Hide();
                            StoreNendAdBanner.Hide();
                        }
                        else if (type == (int)EventManager.EventTypeEnum.PREPARE_STORE)
                        {
                            // ストア
                            StoreNendAdBanner.Show();
                            TopNendAdBanner.Hide();
                            MiniGameNendAdBanner.Hide();
                            DiaryNendAdBanner.Hide();
                        }
                        else
                        {
                            TopNendAdBanner.Show();
                            MiniGameNendAdBanner.Hide();
                            DiaryNendAdBanner.Hide();
                            StoreNendAdBanner.Hide();
                        }

                        IsShowBannerAd = true;
                        // The type is recorded only when a banner is actually shown, so the early
                        // return above can only match a visible banner.
                        BannerType = type; // 最後に表示している画面を保持しておく
                    }
                    else
                    {
                        // チュートリアル中
                        HideBannerAd();
                    }
                    break;

                default:
                    HideBannerAd();
                    break;
            }
        }

        // ハイドバナー広告
        public void HideBannerAd()
        {
            // Resetting both fields means the next SwitchBannerAd call is never skipped by its
            // early return.
            BannerType = DEFOULT_TYPE;
            IsShowBannerAd = false;
            TopNendAdBanner.Hide();
            MiniGameNendAdBanner.Hide();
            DiaryNendAdBanner.Hide();
            StoreNendAdBanner.Hide();
        }

        // アイコン設置
        public void InitIconAd()
        {
            // The explicit cast throws InvalidCastException if either icon object's transform is
            // not a RectTransform.
            RectTransform iconTopRectTransform = (RectTransform)IconTopGameObject.transform;
            RectTransform iconBottomRectTransform = (RectTransform)IconBottomGameObject.transform;

            // 上
            int marginTopTop = (int)(Screen.height * (1f - iconTopRectTransform.anchorMax.y));
            // Pixel margins come from the anchors only, so offsets and pivot are ignored. For
            // example, with Screen.height 1920 and anchorMax.y 0.9 the top margin is (int)(1920 *
            // 0.1) = 192. With Screen.width 1080 and anchorMin.x 0.05 the left margin is 54.
            int marginRightTop = (int)(Screen.width * (1f - iconTopRectTransform.anchorMax.x));
            int marginBottomTop = (int)(Screen.height * iconTopRectTransform.anchorMin.y);
            int marginLeftTop = (int)(Screen.width * iconTopRectTransform.anchorMin.x);

            // 下
            int marginTopBottom = (int)(Screen.height * (1f - iconBottomRectTransform.anchorMax.y));
            int marginRightBottom = (int)(Screen.width * (1f - iconBottomRectTransform.anchorMax.x));
            int marginBottomBottom = (int)(Screen.height * iconBottomRectTransform.anchorMin.y);
            int marginLeftBottom = (int)(Screen.width * iconBottomRectTransform.anchorMin.x);

            // 上
            WebViewIconTopObject = IconTopGameObject.AddComponent<WebViewObject> ();
            // The callback ignores any message sent from the page.
            WebViewIconTopObject.Init ((msg) => {

            });
            // SetMargins takes its arguments in the order left, top, right, bottom.
            WebViewIconTopObject.SetMargins (marginLeftTop, marginTopTop, marginRightTop, marginBottomTop);
            WebViewIconTopObject.SetBackgroundColor (0);
            // Loads the page written in Start, so InitIconAd relies on Start having set the file
            // paths first.
            WebViewIconTopObject.LoadURL ("file://" + WebViewTopFilePath);

            // 下
            WebViewIconBottomObject = IconBottomGameObject.AddComponent<WebViewObject> ();
            WebViewIconBottomObject.Init ((msg) => {

            });
            WebViewIconBottomObject.SetMargins (marginLeftBottom, marginTopBottom, marginRightBottom, marginBottomBottom);
            WebViewIconBottomObject.SetBackgroundColor (0);
            WebViewIconBottomObject.LoadURL ("file://" + WebViewBottomFilePath);
        }

        // アイコン表示
        public void ShowIconAd()
        {
            // Icons are shown only when the tutorial has ended and
            // UtilityManager.instance.IsAppleReview is false; otherwise their visibility is left
            // as it was.
            if (TutorialManager.instance.IsTutorialEnded && !UtilityManager.instance.IsAppleReview)
            {
                WebViewIconTopObject.SetVisibility (true);
                WebViewIconBottomObject.SetVisibility (true);
            }
        }

        // アイコン非表示
        public void HideIconAd()
        {
            WebViewIconTopObject.SetVisibility (false);
            WebViewIconBottomObject.SetVisibility (false);
        }

        // インタースティシャル型広告を一定時間後に表示
        public void WaiteShowInterstitial(string spotId = "")
        {
            // ShowInterstitial checks the tutorial flag again after the wait, and that check also
            // covers direct calls.
            if (TutorialManager.instance.IsTutorialEnded)
            {
                // Each call starts its own coroutine, so several resumes within one span schedule
                // several shows.
                StartCoroutine (WaiteShowInterstitialCorutine (spotId));
            }
        }

        // コルーチン(インタースティシャル)
        private IEnumerator WaiteShowInterstitialCorutine(string spotId = "")
        {
            yield return new WaitForSeconds(Config.INTERSTITIAL_SPAN_TIME);
            // インタースティシャル型の表示
            ShowInterstitial(spotId);
        }

        // インタースティシャル型の表示
        public void ShowInterstitial(string spotId = "")
        {
            if (TutorialManager.instance.IsTutorialEnded)
            {
                // A null or empty spot id shows the default interstitial loaded in Start; a
                // non-empty one is passed to Show as the spot to display.
                if (string.IsNullOrEmpty (spotId)) {
                    NendAdInterstitial.Instance.Show ();
                } else {
                    NendAdInterstitial.Instance.Show (spotId);
                }
            }
        }
    }
}
