/*
 * Runs small effects that animations trigger: it shakes one of the configured transforms with
 * decaying random jitter, forwards mini-game steps to MiniGameGameStartController, plays an impact
 * sound and destroys a chosen object. Shake stores the target and its start position, and Update
 * moves it each frame until the intensity runs out.
 */
using UnityEngine;

namespace Solleren {
	public class AnimationController : MonoBehaviour {
		// OPアニメーションから呼び出し
		public MiniGameGameStartController MiniGameGameStartController;
		public Transform[] ShakeTargetTransfs;
		public GameObject DestroyObject;
		private float shake_decay = 2f;
		private float coef_shake_intensity = 18f;
		private Transform targetTransf;
		private Vector3 originPosition;
		private Quaternion originRotation;
		private float shake_intensity = 0f;

		void Update()
		{
			if (shake_intensity > 0)
			{
				// With intensity 18 and decay 2 the target is offset on nine frames, with radius
				// 18, 16 and so on down to 2; on the ninth frame the intensity reaches 0 and the
				// target goes back to its stored position.
				targetTransf.position = originPosition + UnityEngine.Random.insideUnitSphere * shake_intensity;
				shake_intensity -= shake_decay;
				if (shake_intensity <= 0) targetTransf.position = originPosition;
			}
		}

		public void MiniGameEndMarkAnimation()
		{
			// 文字を非表示に
			MiniGameGameStartController.QuestionText.text = string.Empty;
            MiniGameGameStartController.NextQuestion();
		}

		public void MiniGameNextButtonSlidInAnimation()
		{
			MiniGameGameStartController.SlideIn();
		}

		// myHitEffect_prefabのHitEffectをtargetにAddComponent("AnimatoionController")して呼び出す必要あるよ
		public void Shake (int targetNumber)
		{
			// targetNumber must be a valid index into ShakeTargetTransfs, or this access throws.
			targetTransf = ShakeTargetTransfs[targetNumber];
			originPosition = targetTransf.position;
			shake_intensity = coef_shake_intensity;
			// オノマトペ音を流す
			SoundImpact ();
		}

		public void SoundImpact ()
		{
			// 効果音の再生
            SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.IMPACT);
		}

        public void DestroyGameObject() {
            if (FeverManager.instance.EventTypeVal == (int)FeverManager.EventTypeEnum.FEVER_MODE) {
                if (EventManager.instance.IsEvent == false) {
                    ThirdPartyManager.instance.ShowIconAd();
                    ThirdPartyManager.instance.SwitchBannerAd(-1);
                }
            }
            Object.Destroy (DestroyObject);
        }
	}
}
