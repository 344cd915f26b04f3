/*
 * Creates a web view object at start, loads a page and injects script so the page can send
 * messages back, which the Init callback writes to the log. On macOS and iOS the page comes from
 * the unity-webview folder under the data path; on the macOS and Windows web players Url is loaded
 * as given. Other platforms get a visible web view with no page loaded.
 */
using UnityEngine;

namespace Solleren {
	public class IconWebView : MonoBehaviour {
		public string Url;
		public string SameDomainUrl;
		public GUIText status;

		private WebViewObject webViewObject;

		void Start () {
			webViewObject = (new GameObject("WebViewObject")).AddComponent<WebViewObject>();
			webViewObject.Init(
			                   (msg) => {
				Debug.Log(string.Format("CallFromJS[{0}]", msg));
			}
			                   );
			webViewObject.SetMargins(5, 5, 5, 40);
			webViewObject.SetVisibility(true);

			switch(Application.platform){
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.OSXPlayer:
			case RuntimePlatform.IPhonePlayer:
				webViewObject.LoadURL("file://" + Application.dataPath + "/WebPlayerTemplates/unity-webview/" + Url);
				// window.addEventListenerでContents load後を指定
				webViewObject.EvaluateJS("window.addEventListener('load', function() {"+
				                         "\twindow.Unity = {"+
				                         "\t\tcall:function(msg) {"+
				                         "\t\t\tvar iframe = document.createElement('IFRAME');"+
				                         "\t\t\tiframe.setAttribute('src', 'unity:' + msg);"+
				                         "\t\t\tdocument.documentElement.appendChild(iframe);"+
				                         "\t\t\tiframe.parentNode.removeChild(iframe);"+
				                         "\t\t\tiframe = null;"+
				                         "\t\t}"+
				                         "\t}}, false);");
				// This listener is registered after the one above, so on load window.Unity exists
				// before the click handler is added; every click then sends 'clicked', which is
				// logged as CallFromJS[clicked].
				webViewObject.EvaluateJS("window.addEventListener('load', function() {"+
				                         "\twindow.addEventListener('click', function() {"+
				                         "\t\tUnity.call('clicked');"+
				                         "\t}, false);}, false);");
				
				break; 
			case RuntimePlatform.OSXWebPlayer:
			case RuntimePlatform.WindowsWebPlayer:
				webViewObject.LoadURL(Url);
				// Relies on the host page providing jQuery as parent.$ and a parent.unityWebView
				// object that forwards messages to the WebViewObject game object.
				webViewObject.EvaluateJS(
				                         "parent.$(function() {"+
				                         "\twindow.Unity = {"+
				                         "\t\tcall:function(msg) {"+
				                         "\t\t\tparent.unityWebView.sendMessage('WebViewObject', msg)"+
				                         "\t\t}"+
				                         "\t};"+
				                         "\tparent.$(window).click(function() {"+
				                         "\t\twindow.Unity.call('clicked');"+
				                         "\t});"+
				                         "});");
				break;
			}
		}
	}
}
