using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Solleren
{
	/// <summary>
	/// Utilityシーン用FadeScreenコントローラー.
	/// </summary>
	public class UtilityFadeSwitchScreenController : MonoBehaviour
	{
		/// <summary>
		/// Color type enum.
		/// </summary>
		public enum ColorTypeEnum
		{
			BLACK //真っ暗
			
			,WHITE //真っ白
		}

		/// <summary>
		/// The is display light.
		/// </summary>
		private static bool isDisplayLight;
		
		/// <summary>
		/// The color image.
		/// </summary>
		public Image ColorPanelImage;
		
		/// <summary>
		/// The color type.
		/// </summary>
		private static int colorType;

		/// <summary>
		/// The fade alpha.
		/// </summary>
		private static float fadeAlpha = 0;

		/// <summary>
		/// Awake this instance.
		/// </summary>
		private void Awake()
		{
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
			if (IsDisplayLight)
			{
				ColorPanelImage.color = new Color(ColorType, ColorType, ColorType, fadeAlpha);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is is display light.
		/// </summary>
		/// <value><c>true</c> if this instance is is display light; otherwise, <c>false</c>.</value>
		public bool IsDisplayLight
		{
			get
			{
				return isDisplayLight;
			}

			set
			{
				isDisplayLight = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the type of the color.
		/// </summary>
		/// <value>The type of the color.</value>
		public int ColorType
		{
			get
			{
				return colorType;
			}

			set
			{
				colorType = value;
			}
		}

		/// <summary>
		/// Dsp画面を暗くする.
		/// </summary>
		/// <returns>The dark.</returns>
		/// <param name="interval">Interval.</param>
		public IEnumerator DisplayDark(float interval, float maxAlpha, UtilityManager.OnCallback onCallback = null)
		{
			IsDisplayLight = true;

			var time = 0f;

			while (time <= interval)
			{
				if (interval > 0)
				{
					fadeAlpha = Mathf.Lerp(0, maxAlpha, time / interval);
				}
				else
				{
					fadeAlpha = Mathf.Lerp(0, maxAlpha, time * interval);
				}
				
				time += Time.deltaTime;
				yield return 0;
			}

			fadeAlpha = maxAlpha;
			IsDisplayLight = false;
			
			yield return new WaitForEndOfFrame();
			
			ColorPanelImage.color = new Color(ColorType, ColorType, ColorType, fadeAlpha); //明示的に暗くしておく
			
			if (onCallback != null) //コールバックメソッドが存在する場合
			{
				onCallback(); //画面を切り替える
			}
			
			yield return new WaitForSeconds(0.5f); //不透明の時間
			
            StartCoroutine(DisplayClear(interval));
		}
        
		/// <summary>
		/// 表示画面を明るくする.
		/// </summary>
		/// <param name="interval">Interval.</param>
		public IEnumerator DisplayClear(float interval)
		{
			IsDisplayLight = true;
			
			var LfadeAlpha = fadeAlpha; //演出開始時のアルファ値を保持しておく

			var time = 0f;

			while (time <= interval)
			{
				if (interval > 0)
				{
					fadeAlpha = Mathf.Lerp(LfadeAlpha, 0, time / interval);
				}
				else
				{
					fadeAlpha = Mathf.Lerp(LfadeAlpha, 0, time * interval);
				}
				
				time += Time.deltaTime;
				yield return 0;
			}

			fadeAlpha = 0;
			IsDisplayLight = false;
			Destroy(gameObject);
		}
	}
}
