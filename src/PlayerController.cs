/*
 * Moves the on-screen character in three modes: a wandering walk, a walk to a tapped item, and a
 * scripted walk during the level-up events. Update picks the mode each frame from the splash flag
 * and the EventManager and TutorialManager state, and reads taps only while no item walk runs. A
 * coroutine re-rolls the wander direction every six seconds, and reaching an item either starts a
 * setback talk or adds the item's ratio to the player's deviation. The last animator trigger name
 * is kept in PlayerVectorType so a trigger fires only when the animation changes; IsPlayerMoving,
 * PlayerVectorType and IsStay are static and shared by every instance.
 */
using System;
using UnityEngine;
using System.Collections;

namespace Solleren
{
	/// <summary>
	/// プレイヤーのビヘイビア.
	/// <br>画面に表示されているキャラクター本体</br>
	/// </summary>
	public class PlayerController : MonoBehaviour
	{
		/// <summary>
		/// The chara animator.
		/// </summary>
		public Animator CharacterAnimator;
		
		/// <summary>
		/// The eye right animator.
		/// </summary>
		public Animator EyeRightAnimator;
		
		/// <summary>
		/// The eye left animator.
		/// </summary>
		public Animator EyeLeftAnimator;
		
		/// <summary>
		/// The star animator.
		/// </summary>
		public Animator StarAnimator;

		/// <summary>
		/// The eye right sprite.
		/// </summary>
		public SpriteRenderer EyeRightSprite;
		
		/// <summary>
		/// The eye left sprite.
		/// </summary>
		public SpriteRenderer EyeLeftSprite;
		
		/// <summary>
		/// The eye parent transform.
		/// </summary>
		public Transform EyeParentTransform;

		/// <summary>
		/// The touch world point.
		/// </summary>
		private Vector2 TouchWorldPoint;
		
		/// <summary>
		/// The move x.
		/// </summary>
		private float MoveX;
		
		/// <summary>
		/// The move y.
		/// </summary>
		private float MoveY;

		/// <summary>
		/// タッチ移動速度.
		/// </summary>
		private readonly float TouchMoveSpeed = 10f;

		/// <summary>
		/// 移動速度.
		/// </summary>
		private readonly float MoveSpeed = 0.2f;
		
		/// <summary>
		/// プレイヤー移動中フラグ.
		/// </summary>
		static bool IsPlayerMoving = false;

		/// <summary>
		/// プレイヤーのベクトルタイプ.
		/// </summary>
		static string PlayerVectorType = EventTypeEnum.STAND.DisplayName();

		/// <summary>
		/// 止まるフラグ.
		/// </summary>
		static bool IsStay = false;

		/// <summary>
		/// 開始処理.
		/// </summary>
		private void Start()
		{
			StartCoroutine(WaitForWalkMoveVectorCoroutineIEnumerator()); //プレイヤーの移動処理をWaitで処理する
		}
		
		/// <summary>
		/// 毎フレーム更新処理.
		/// </summary>
		private void Update()
		{
			if (GameManager.instance.IsSplashEnded) //SplashScreenが消え終わったら　※消え始めてから消え終わるまでに少し時間差があるので完全に消えた時にしないと、まだスプラッシュが見えている時に操作出来てしまう
			{
				if (!EventManager.instance.IsEvent) //イベント中以外なら
				{
					// While an item walk runs the wander step is skipped, so the two never move
					// the player in the same frame.
					if (IsPlayerMoving)
					{
						MovePlayerToItemPosition(); //アイテムのある座標までプレイヤーを移動する
					}
					else
					{
						WalkMovePlayer();
					}

					// Only the first touch and only its Began phase count, so holding or dragging
					// a finger does not repeat the tap.
					if (!IsPlayerMoving && Input.touchCount > 0)
					{
						var touch = Input.GetTouch(0);

						if (touch.phase == TouchPhase.Began)
						{
							TouchWorldPoint = Camera.main.ScreenToWorldPoint(touch.position);
							
							Touch();
						}
					}
				}
				else //イベント中なら
				{
                    // During both level-up events only the scripted walk runs and taps are
                    // ignored.
                    if (EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.LEVEL_UP ||
                        EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.LEVEL_UP_FADE_IN) //レベルアップイベント中なら
					{
						WalkMoveFadePlayer();
					}
					else if (!TutorialManager.instance.IsTutorialEnded && TutorialManager.instance.EventTypeVal == (int)TutorialManager.EventTypeEnum.ITEM_HOW_TO_GET) //チュートリアル中、アイテムをタップする処理中なら
					{
						// In the item-tap tutorial step the player does not wander; only item
						// walks and taps are handled.
						if (IsPlayerMoving)
						{
							MovePlayerToItemPosition(); //アイテムのある座標までプレイヤーを移動する
						}
						if (!IsPlayerMoving && Input.touchCount > 0)
						{
							var touch = Input.GetTouch(0);

							if (touch.phase == TouchPhase.Began)
							{
								TouchWorldPoint = Camera.main.ScreenToWorldPoint(touch.position);

								Touch();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// GUI更新処理.
		/// <br>画面上への直接描画を行う処理（一定周期で発生するので1回切りの処理は書かないほうが良い）</br>
		/// </summary>
		private void OnGUI()
		{
		}
		
		/// <summary>
		/// タップした時の処理.
		/// </summary>
		public void Touch() //Updateに記入すると指が動くたびにタップ判定されてしまうため
		{
			// A 2D raycast with a zero direction returns a collider that overlaps the point
			// itself.
			var hit = Physics2D.Raycast(TouchWorldPoint, Vector2.zero);
			if (hit)
			{
				var bounds = hit.collider.bounds;
				if (bounds.Contains(TouchWorldPoint))
				{
					var isItemObject = hit.collider.gameObject.name.Contains("item");

					// Float Random.Range includes both ends, so a percentage p gives about a p%
					// chance; when this roll wins, the ad is the only effect of the tap.
					var rand = UnityEngine.Random.Range(0f, 100f); //0~100までの間でランダムな小数をrandに代入
					if (rand <= Config.INTERSTITIAL_EVENT_PERCENT) //一定確率でインタースティシャル広告表示
					{
						ThirdPartyManager.instance.ShowInterstitial(string.Empty);
					}
					else if (hit.collider.gameObject.name == transform.name) //キャラをタップしたら
					{
						SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.CHARA_TAP); //キャラタップ音
						if (TutorialManager.instance.IsTutorialEnded) //チュートリアルが 済 なら
						{
							PlayerManager.instance.PlayerTapCount++;
						}

						StartCharacterAnimation(EventTypeEnum.BOUND.DisplayName()); //ビヨンアニメーション

						// A second, independent roll; the setback talk also needs the item's
						// setback not yet experienced and the tutorial finished.
						var rand_balloune_event = UnityEngine.Random.Range(0f, 100f); //0~100までの間でランダムな小数をrandに代入
						if (rand_balloune_event <= Config.PLAYER_TAP_EVENT_ACTIONE_PERCENT) //一定確率で発動 ※チュートリアル中はイベントを発生させない
						{
							var itemClass = ItemManager.instance.ItemClassDictionary[hit.collider.gameObject.name];
							if (!itemClass.IsSetbackExperienced && TutorialManager.instance.IsTutorialEnded) //そのアイテムの欠点を知ってなかったら 且 チュートリアルが 済 なら
							{
								ItemManager.instance.HitItemGameObject = hit.collider.gameObject; //タップされたGameObjectを保持しておく
								EventManager.instance.EventStart(EventManager.EventTypeEnum.SETBACK_ITEM_TALK);
							}
						}
					}
					else if (isItemObject && !IsPlayerMoving) //アイテムをクリック・プレイヤーが移動しない　状態のとき
					{
						SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.ITEM); //あいてむたっぷ音
						// Only this flag starts the walk; Update then calls
						// MovePlayerToItemPosition each frame until arrival clears it.
						IsPlayerMoving = true; //プレイヤーの移動許可（※チュートリアルイベントの時は必ず許可するようにする）
						if (!EventManager.instance.IsEvent) //イベント中以外なら ※欠点実験をしてる時にホームで実験をするとやり直したりできて良くない
						{
							ItemManager.instance.HitItemGameObject = hit.collider.gameObject; //タップされたGameObjectを保持しておく
						}
					}
				}
			}
		}
		
		/// <summary>
		/// キャラクターのアニメーション.
		/// </summary>
		/// <param name="animation">Animation.</param>
		public void StartCharacterAnimation(string animation)
		{
			StartEyeAnimation();

			if (EventTypeEnum.BOUND.DisplayName() != PlayerVectorType)
			{
				// Animator triggers stay set until consumed, so the previous one is cleared here
				// to keep it from firing later; a previous Bound trigger is left as it was.
				CharacterAnimator.ResetTrigger(PlayerVectorType);
			}
			
			CharacterAnimator.SetTrigger(animation);
			PlayerVectorType = animation;
		}
		
		/// <summary>
		/// スター・キャラクターのアニメーション.
		/// </summary>
		public void StartStarAnimation()
		{
			StarAnimator.SetTrigger(EventTypeEnum.STAR.DisplayName());
		}
		
		/// <summary>
		/// 目のアニメーション.
		/// </summary>
		public void StartEyeAnimation()
		{
			// The eye sprites and animators run only in fever mode; any other call turns all four
			// off.
			if (FeverManager.instance.EventTypeVal == (int)FeverManager.EventTypeEnum.FEVER_MODE)
			{
				if (!EyeRightSprite.enabled)
				{
					EyeRightAnimator.enabled = true;
					EyeLeftAnimator.enabled = true;
					EyeRightSprite.enabled = true;
					EyeLeftSprite.enabled = true;
				}
			}
			else
			{
				EndEyeAnimation();
			}
		}
		
		/// <summary>
		/// 目のアニメーション終了.
		/// </summary>
		public void EndEyeAnimation()
		{
			if (EyeRightSprite.enabled)
			{
				EyeRightAnimator.enabled = false;
				EyeLeftAnimator.enabled = false;
				EyeRightSprite.enabled = false;
				EyeLeftSprite.enabled = false;
			}
		}
        
		/// <summary>
		/// WalkMoveVectorの値(移動方向)から各値を再設定する.
		/// <br>この子をWaitForで呼び出し、定期的に処理を実行させる</br>
		/// </summary>
		public void ChangeWalkMoveVectorPosition()
		{
			var isStandHorizonaly = false;
			var isStandVertically = false;

			var minPos = Camera.main.ViewportToWorldPoint(new Vector2(Config.DISPLAY_LIMIT_MIN_X, Config.DISPLAY_LIMIT_MIN_Y));
			var maxPos = Camera.main.ViewportToWorldPoint(new Vector2(Config.DISPLAY_LIMIT_MAX_X, Config.DISPLAY_LIMIT_MAX_Y));

			// Exact equality works because WalkMovePlayer clamps the position to these same
			// limits, leaving it exactly on the edge; at the left edge MoveX is drawn from 0 to 1,
			// so the next step points back inside.
			if (transform.position.x == minPos.x) //左端 ※越えてる場合の判定を 等しい　にしてる理由：端から出るとベクトルが動かなくなるから
			{
				MoveX = UnityEngine.Random.Range(0f, 1f);
            }
			else if (transform.position.x == maxPos.x) //右端
			{
				MoveX = UnityEngine.Random.Range(-1f, 0f);
            }
			else
			{
				MoveX = UnityEngine.Random.Range(-1f, 1f);
				isStandHorizonaly = true;
			}

			if (transform.position.y == minPos.y) //下端
			{
				MoveY = UnityEngine.Random.Range(0f, 1f);
			}
			else if (transform.position.y == maxPos.y) //上端
			{
				MoveY = UnityEngine.Random.Range(-1f, 0f);
			}
			else //ここが実行されれば縦方向の位置が端以外の意味となる。
			{
				MoveY = UnityEngine.Random.Range(-1f, 1f);
				isStandVertically = true;
			}

			if (isStandHorizonaly && isStandVertically) //左右と上下のどちらにも端以外であった場合
            {
            	// Integer Random.Range excludes the max and yields 1 to 7, so in the interior a
            	// pause is chosen with chance 1/7, and only if the player is not already standing.
            	var randInt = UnityEngine.Random.Range(1, 8);

            	if (randInt == 1 && PlayerVectorType != EventTypeEnum.STAND.DisplayName())
            	{
            		IsStay = true;
            	}
            	else
            	{
            		IsStay = false;
            	}
            }
            else //端付近であった場合
            {
            	IsStay = false;
            }
		}
		
		/// <summary>
		/// プレイヤー移動処理.
		/// </summary>
		private void WalkMovePlayer()
		{
			// IsStay is set by StandAnimation or by the 1/7 roll, and only
			// ChangeWalkMoveVectorPosition clears it.
			if (IsStay)
			{
				if (PlayerVectorType != EventTypeEnum.STAND.DisplayName())
				{
					StandAnimation(); //立ちアニメ
				}
			}
			else
			{
				// Normalised so diagonal steps are no faster than straight ones, at 0.2 world
				// units per second; if both components rolled 0 the vector stays zero and the
				// player does not move.
				Vector2 velocity = new Vector2(MoveX, MoveY).normalized;

				var minPos = Camera.main.ViewportToWorldPoint(new Vector2(Config.DISPLAY_LIMIT_MIN_X, Config.DISPLAY_LIMIT_MIN_Y));
                var maxPos = Camera.main.ViewportToWorldPoint(new Vector2(Config.DISPLAY_LIMIT_MAX_X, Config.DISPLAY_LIMIT_MAX_Y));

				Vector2 pos = transform.position;
				
				pos += velocity * MoveSpeed * Time.deltaTime;

				pos.x = Mathf.Clamp(pos.x, minPos.x, maxPos.x);
				pos.y = Mathf.Clamp(pos.y, minPos.y, maxPos.y);

				// Called before the position is written, so it compares the old x with the new x
				// to pick left, right or stand.
				VectorMatchAnimetion(pos);

				transform.position = pos;
			}
		}
		
		/// <summary>
		/// プレイヤー移動処理.
		/// </summary>
		private void MovePlayerToItemPosition()
		{
			// MoveTowards returns the target itself once it is within one step of 10 units per
			// second, so the exact zero check below is reached; z becomes 0 because the result is
			// a Vector2.
			transform.position = Vector2.MoveTowards(transform.position, TouchWorldPoint, TouchMoveSpeed * Time.deltaTime);
			
			var dist_x = transform.position.x - TouchWorldPoint.x;
			var dist_y = transform.position.y - TouchWorldPoint.y;

			VectorMatchAnimetion(TouchWorldPoint);

			if (dist_x == 0f && dist_y == 0f) //目的地に着いたとき
			{
				StartCharacterAnimation(EventTypeEnum.BOUND.DisplayName()); //ビヨンアニメーション
				StartStarAnimation(); //スターアニメーション

				var item_class = ItemManager.instance.ItemClassDictionary[ItemManager.instance.HitItemGameObject.name];

				// Integer Random.Range(1, 101) yields 1 to 100, so a percentage of 30 fires on 30
				// of the 100 values.
				var rand_balloune_up_event = UnityEngine.Random.Range(1, 101); //1~100までの間でランダムな整数を代入
				if (rand_balloune_up_event <= Config.ITEM_EVENT_ACTIONE_PERCENT && !item_class.IsSetbackExperienced && TutorialManager.instance.IsTutorialEnded) //一定確率で発動 まだ発生してないこと ※チュートリアル中はイベントを発生させない
				{
					var rand_balloune_event = UnityEngine.Random.Range(1, 101); //1~100までの間でランダムな整数を代入
					// A second roll against the item's Setback picks the real setback talk,
					// otherwise the fake one; Setback 40 gives the real talk for rolls 1 to 40.
					if (rand_balloune_event <= item_class.Setback)
					{
						EventManager.instance.EventStart(EventManager.EventTypeEnum.SETBACK_ITEM_TALK);
					}
					else
					{
						EventManager.instance.EventStart(EventManager.EventTypeEnum.FAKE_SETBACK_ITEM_TALK);
					}
				}
				else
				{
					// Ratio raised by DeviationBonus percent: Ratio 2 with bonus 50 gives 2 + 2 ×
					// 50 / 100 = 3, shown as 3.000 and added to CurrentDeviation.
					double ratioVal = item_class.Ratio + (item_class.Ratio * PlayerManager.instance.PlayerStatus.DeviationBonus / 100);
					// 乖離割合表示
					GameManager.instance.StartCoroutine(ItemManager.instance.InstantiateTargetBalloon(ratioVal.ToString("#0.000"), ItemManager.TargetTypeEnum.BALLOON)); //← Coroutineで呼び出すときはStartCoroutineで呼び出す
					PlayerManager.instance.PlayerStatus.CurrentDeviation += ratioVal;
					FloorManager.instance.RefreshFloorHeaderPlayerStatus();
				}

				// The item is destroyed and the count lowered in both branches.
				Destroy(ItemManager.instance.HitItemGameObject); //一つだけ回収したい時
				ItemManager.instance.CurrentItemCount--;
				IsPlayerMoving = false; //プレイヤーの移動禁止

				// Re-rolls the wander direction at once rather than waiting for the coroutine,
				// which also sets or clears the IsStay left by the stand animation.
				ChangeWalkMoveVectorPosition();
				
				//チュートリアルなら座標が0になったらMinimumBallonを表示する
				if (!TutorialManager.instance.IsTutorialEnded &&
				    TutorialManager.instance.EventTypeVal == (int)TutorialManager.EventTypeEnum.ITEM_HOW_TO_GET) //チュートリアル中 且 アイテムタップ移動中なら
				{
					TutorialManager.instance.ClickEventTap(false);
				}
			}
		}

		/// <summary>
		/// 方向可変アニメーション.
		/// </summary>
		/// <param name="pos">Position.</param>
		private void VectorMatchAnimetion(Vector2 pos)
		{
			// Each branch fires only when the animation differs from PlayerVectorType, so a steady
			// walk does not re-trigger every frame.
			if (transform.position.x < pos.x && PlayerVectorType != EventTypeEnum.RIGHTWALK.DisplayName()) //右方向
			{
				StartCharacterAnimation(EventTypeEnum.RIGHTWALK.DisplayName());
			}
			else if (transform.position.x > pos.x && PlayerVectorType != EventTypeEnum.LEFTWALK.DisplayName()) //左方向
			{
				StartCharacterAnimation(EventTypeEnum.LEFTWALK.DisplayName());
			}
			else if (transform.position.x == pos.x && PlayerVectorType != EventTypeEnum.STAND.DisplayName()) //立ちアニメ
			{
				StandAnimation(); //立ちアニメ
			}
		}

        #region

        /// <summary>
        /// プレイヤー移動(フェードアウト)処理（レベルアップ演出用）.
        /// </summary>
        private void WalkMoveFadePlayer()
		{
			// The level-up walk goes right at 1 unit per second, with x limited between the left
			// screen edge and Config.PLAYER_FADE_OUT_X.
			Vector2 velocity = new Vector2(1f, 0f).normalized;
			var minPos = Camera.main.ViewportToWorldPoint(new Vector2(0, Config.DISPLAY_LIMIT_MIN_Y));
            var maxPos = Camera.main.ViewportToWorldPoint(new Vector2(Config.PLAYER_FADE_OUT_X, Config.DISPLAY_LIMIT_MAX_Y));

            if(EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.LEVEL_UP_FADE_IN) //鑑定レベルアップから戻ってきたら
            {
                // Returning from the level-up screen the walk goes left and stops at the screen
                // centre, viewport x 0.5.
                velocity = new Vector2(-1f, 0f).normalized;
                minPos = Camera.main.ViewportToWorldPoint(new Vector2(0.5f, Config.DISPLAY_LIMIT_MIN_Y));
            }

			Vector2 pos = transform.position;

			var speed = 1;

			pos += velocity * speed * Time.deltaTime;

			pos.x = Mathf.Clamp(pos.x, minPos.x, maxPos.x);
			pos.y = Mathf.Clamp(pos.y, minPos.y, maxPos.y);

			VectorMatchAnimetion(pos);

			transform.position = pos;

		    switch (EventManager.instance.EventTypeVal)
		    {
                case (int)EventManager.EventTypeEnum.LEVEL_UP: //レベルアップ時 ツール屋にきたら
                    if (pos.x == maxPos.x)
                    {
                        EventManager.instance.EventStart(EventManager.EventTypeEnum.LEVEL_UP_TALK);
                    }
                    break;
                case (int)EventManager.EventTypeEnum.LEVEL_UP_FADE_IN: //料金引き落としで 鑑定のレベルアップから戻ってきたら
                    if (pos.x == minPos.x)
                    {
                        StandAnimation();

                        EventManager.instance.EventStart(EventManager.EventTypeEnum.LEVEL_UP_DIALOG);
                    }
                    break;
		    }
        }
        #endregion
        
		/// <summary>
		/// WalkMoveVector処理（WaitForで呼び出される処理）.
		/// <br>定期的にプレイヤーの移動方向ベクトルを処理する</br>
		/// </summary>
		/// <returns>The for walk move vector coroutine I enumerator.</returns>
		private IEnumerator WaitForWalkMoveVectorCoroutineIEnumerator()
		{
			// Runs for the object's lifetime; the first roll happens at once if the splash has
			// ended, then every 6 seconds.
			while (true)
			{
				if (GameManager.instance.IsSplashEnded) //SplashScreenが消え終わったら　※消え始めてから消え終わるまでに少し時間差があるので完全に消えた時にしないと、まだスプラッシュが見えている時に操作出来てしまう
				{
					ChangeWalkMoveVectorPosition();
				}

				yield return new WaitForSeconds(6f);
			}
		}

		/// <summary>
		/// 立ちアニメーション処理.
		/// </summary>
		public void StandAnimation()
		{
			// Setting IsStay stops WalkMovePlayer from moving the player until
			// ChangeWalkMoveVectorPosition clears it.
			IsStay = true;

			if (PlayerVectorType != EventTypeEnum.STAND.DisplayName())
			{
				StartCharacterAnimation(EventTypeEnum.STAND.DisplayName()); //立ちアニメーション
			}
		}
	}
}
