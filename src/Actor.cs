/*
 * Drives the player character of a lane runner. It spawns the skin model and moves it forward each
 * frame at a speed that ramps from a stage's initial value to its maximum. On each new touch it
 * tweens the model between lanes at x = +1 and x = -1, and it casts short rays for wall deaths,
 * diamond pickups, the final jump and the last pickups. Initialize must run first, because it
 * creates mPlayerObj, and SetPlayerSpeed parents the tail effect under that object. Update then
 * does one frame of work, sharing the lane flag, the acceleration timer, the jump fields and the
 * invincibility flag that ReliveStart sets and ReliveAnim clears.
 */
using UnityEngine;
using UnityFx.Async.Promises;
using System;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using DG.Tweening;

using Knight.Core;
using Knight.Framework.Input;

namespace Game
{
    public class Actor
    {
        /// <summary>
        /// Null until SetActorSkin creates it; Update and each raycast helper return early while it
        /// is null.
        /// </summary>
        private GameObject mPlayerObj = null;

        //------------------ 速度控制相关 --------------------
        private float mInitVelocity = 0.0f;     // 初始速度
        private float mVelocity = 0.0f;         // 最终速度
        private float mMaxVelocity = 0.0f;      // 最大速度
        private float mAcceleratioTime = 0.0f;  // 加速时间
        private float mCurSpeedAccTime = 0.0f;  // 当前速度加速时间
        
        // 触屏时间
        private float mTouchScreenTime = 0.0f;
        // 是否在右侧
        private bool mIsRight = true;
        // 是否无敌状态
        private bool mIsInvincible = false;

        /// <summary>
        /// Spawn point for every model that SetActorSkin creates. Only Initialize sets it, so Reset
        /// moves the actor but later skin swaps still spawn here.
        /// </summary>
        private Vector3 mStartPos;

        //------------------ 拖尾相关 -----------------------
        private GameObject mTailEffectGo = null;
        // The lane tween made on the last frame
        private Tweener mLaneTween = null;

        //---------------------------------------------------
        // 是否来到终点跳跃状态
        private bool mIsJumpState = false;
        // 起跳位置
        private float mStartJumpPos = 0.0f;
        // 高度起跳位置
        private float mStartJumpHeight = 0.0f;
        // 总跳跃距离
        private float mTotalJumpDistance = 0.0f;
        // 一开始跳跃高度（主体）
        private float mJumpDeltaHeight = 0.0f;

        /// <summary>
        /// Descendants of the tail effect whose names contain "LV0". Each SetPlayerSpeed rebuilds
        /// this list, and Update reads its Count, so SetPlayerSpeed must have run before the first
        /// Update.
        /// </summary>
        public List<Transform> EffectList;

        // 玩家GameObject提供公共接口
        public GameObject PlayerObj
        {
            get
            {
                return mPlayerObj;
            }
        }

        public void Initialize(Vector3 rStartPos)
        {
            // Stored before ReplaceSkin, because SetActorSkin places the new model at mStartPos.
            mStartPos = rStartPos;

            // 创建角色，并填写速度等数据
            ReplaceSkin();
            // Must follow ReplaceSkin, because SetPlayerSpeed parents the tail effect under
            // PlayerObj, which does not exist until the skin is created.
            SetPlayerSpeed();
     
            mIsRight = true;
            mCurSpeedAccTime = 0.0f;

            mTouchScreenTime = 0.0f;

            mIsJumpState = false;
            mStartJumpPos = 0.0f;
            // The jump starts idle; mStartJumpHeight is the base y that Update holds the actor at
            // until a jump lands somewhere else.
            mTotalJumpDistance = Constant.TotalJumpDistance();
            mStartJumpHeight = rStartPos.y;
            mJumpDeltaHeight = 0.0f;

        }
        // 根据档位，刷参数
        public void SetPlayerSpeed()
        {
            // Reloads the level record before reading CurStageID, so the table row chosen matches
            // its current value.
            Account.Instance.GameLevel.Load();
            int id = Account.Instance.GameLevel.Value.CurStageID;
            // 根据模式判断
            if (World.Instance.GameMode.GameModeState == GameModeState.Endless)
            {
                // Endless mode always uses stage row 20001, whatever stage is current.
                id = 20001;
            }
            else
            {
                if (id >= 10031) // 当最后一个档关卡 == 31，没有下一个id的时候
                {
                    id = 10030;
                }
            }
            
            if (id != 0) // 防止初始第一次进入游戏时，Id为0
            {
                var rRow = RofManager.Instance.RofGameStageTable.GetDataByID(id);
                mInitVelocity = rRow.InitSpeed;
                mAcceleratioTime = rRow.SpeedAccTime;
                mMaxVelocity = rRow.MaxSpeed;
                // Speed restarts from the initial value and the ramp timer from zero. When id is
                // 0, none of these fields change, so a fresh Actor keeps a speed of zero.
                mVelocity = mInitVelocity;
                mCurSpeedAccTime = 0.0f;
            }

			//效果 -
			if(mTailEffectGo !=null)
			{
				// The previous tail effect goes back to the pool before a new one is allocated, so
				// repeated calls do not stack effects.
				EffectPool.Instance.Free("Effect_Actor_1", mTailEffectGo);
			}
            EffectList = new List<Transform>();
            mTailEffectGo = EffectPool.Instance.Alloc("Effect_Actor_1");
            
            // Passing true includes inactive descendants, and the result also holds the effect's
            // own root transform, which is matched by name like any child.
            Transform[] allChildren = mTailEffectGo.transform.GetComponentsInChildren<Transform>(true);
            if (allChildren.Length != 0)
            {
                for (int i = 0; i < allChildren.Length; i++)
                {
                    if (allChildren[i].name.Contains("LV0"))
                    {
                        EffectList.Add(allChildren[i]);
                    }
                }
            }
            if (EffectList.Count != 0)
            {
                foreach (var item in EffectList)
                {
                    // Every LV0 part starts hidden; Update hands the list to VelocityChangeEffect
                    // during GameStarting.
                    item.gameObject.SetActive(false);
                }
            }

            mTailEffectGo.transform.parent = this.PlayerObj.transform;
            if (this.PlayerObj != null)
            {
                // Local position, rotation and scale are reset, so the pooled effect sits on the
                // actor's origin whatever transform it had before.
                mTailEffectGo.transform.localPosition = Vector3.zero;
            }
            mTailEffectGo.transform.localRotation = Quaternion.identity;
            mTailEffectGo.transform.localScale = Vector3.one;
        }
        // 根据传过的角色名，加载角色，并放到起始位置
        public void SetActorSkin(string rActorName)
        {
            // 销毁旧
            UtilTool.SafeDestroy(this.mPlayerObj);
            // 创建player
            mPlayerObj = World.Instance.GameMode.CreateActorObject(rActorName);
            // The new model appears at mStartPos, not where the old model was, and GameMode is
            // told through ActorModelUpdate afterwards.
            mPlayerObj.transform.position = mStartPos;

            World.Instance.GameMode.ActorModelUpdate();
        }
		public void ReplaceSkin()
        {
            int id = Account.Instance.GameActor.Value.ChosenSkinID;
            // Skin ID 0 selects the default model Actor_1. An ID with no item-table row leaves the
            // current model unchanged, and on first use that means mPlayerObj stays null.
            if (id == 0)
            {
                SetActorSkin("Actor_1");
            }
            else
            {
                var rRow = RofManager.Instance.RofItemTable.GetDataByID(id);
                if (rRow != null)
                {
                    SetActorSkin(rRow.ResName);
                }
            }
        }

        // 调用复活，显现出复活效果
        public void ReliveActor()
        {
            // 左右方向变换
            mIsRight = !mIsRight;
            // Revival moves the actor back by two frames of travel and into the opposite lane. At
            // speed 0.2 it moves 0.4 back along z, and x becomes +1 or -1 from the flipped flag.
            Vector3 relivePos = PlayerObj.transform.position - Vector3.forward * mVelocity * 2;
            relivePos.x = mIsRight ? 1 : -1;
            PlayerObj.transform.position = relivePos;
            // 显示人物
            mPlayerObj.SetActive(true);
        }
        // 调用，开始复活无敌
        public void ReliveStart()
        {
            // Invincibility only makes RayToCheckCollision return early, so diamonds and
            // destination pickups are still collected while it lasts.
            mIsInvincible = true;
            CoroutineManager.Instance.Start(ReliveAnim());
        }
        public void Reset(Vector3 rStartPos)
        {
            // 速度 方向
            mCurSpeedAccTime = 0.0f;
            mTouchScreenTime = 0.0f;
            mIsRight = true;
            // 位置 动画状态 
            mPlayerObj.transform.position = rStartPos;
            mStartJumpHeight = rStartPos.y;
            mJumpDeltaHeight = 0.0f;
            mIsJumpState = false;
            // 展示
            mPlayerObj.SetActive(true);
            // 刷数据
            SetPlayerSpeed();
        }
       
        IEnumerator ReliveAnim()
        {
            // Each blink hides and then shows the model for 0.15 s each, 0.3 s in all, so the
            // constant divided by 300 gives the blink count. A value of 3000 gives 10 blinks (3
            // s), and integer division drops any remainder: 1000 gives 3 blinks.
            int nBlinkCount = Constant.GetReliveInvincibleStatusTime() / 300;
            for (int i = 0; i < nBlinkCount; i++)
            {
                mPlayerObj.SetActive(false);
                yield return new WaitForSeconds(0.15f);
                mPlayerObj.SetActive(true);
                yield return new WaitForSeconds(0.15f);
            }
            mIsInvincible = false;
        }
        // 销毁
        public void Destroy()
        {
            // Children of the model, such as the parented tail effect, are destroyed with it.
            UtilTool.SafeDestroy(mPlayerObj);
        }
        /// <summary>
        /// 角色起跳动画 jump
        /// </summary>
        /// <returns></returns>
        IEnumerator StartJumpAnim()
        {
            // 高度控制
            float fTotalTime = 0.7f;
            mJumpDeltaHeight = 0.0f;
            SetChildHeight(0.0f);

            // Landing bounce lasting 0.7 s. Each frame the jump curve is sampled at elapsed/0.7,
            // scaled by 0.8 and applied as the children's local y. Afterwards the heights return
            // to 0, and the device shakes once if shaking is enabled.
            float fCurTime = 0.0f;
            while (fCurTime <= fTotalTime)
            {
                float fFactor = Mathf.InverseLerp(0.0f, fTotalTime, fCurTime);
                float rHeight = World.Instance.GameMode.ActorJumpAnimCurve.Curve.Evaluate(fFactor) * 0.8f;
                mJumpDeltaHeight = rHeight;
                SetChildHeight(rHeight);
                // Waits one frame, so the elapsed time advances only after the frame in which the
                // height was shown.
                yield return 0;
                fCurTime += Time.deltaTime;
            }
            if (Account.Instance.GameActor.Value.IsShake)
            {
                ShakeManager.Instance.ShakeOnce();
            }
            mJumpDeltaHeight = 0.0f;
            SetChildHeight(0.0f);
        }
        //     ---- 根据高度，修改子节点高度 ----
        // 起跳动画后高度，还原
        private void SetChildHeight(float rHeight)
        {
            // Every direct child, including the tail effect, is set to (0, height, 0), so any
            // local x or z offset a child had is overwritten.
            int nChildCount = this.PlayerObj.transform.childCount;
            for (int i = 0; i < nChildCount; i++)
            {
                Transform rChild = this.PlayerObj.transform.GetChild(i);
                rChild.localPosition = new Vector3(0, rHeight, 0);
            }
        }
        
        public void Update()
        {
            // Per-frame order: wall, diamond and final-jump rays from the current position; then
            // height, speed and the forward move; then the lane tween and touch input; then speed
            // effects; and last the completion check or the destination pickups.
            if (this.mPlayerObj == null)
            {
                return;
            }

            // 检测碰撞，和行为判断
            RayToCheckCollision();
            // 射线检测碰撞糖果
            AddDiaWhenCollision();
            // 判断是否来到终点
            IsInJumpState();

            float totalJumpHeight = Constant.TotalJumpHeight();

            float sceneHeight = Constant.SceneHeightInterval();

            // Outside a jump, y is held at mStartJumpHeight, which is the start y or the landing
            // height of the last jump.
            float curHeight = mStartJumpHeight;

            // 终点结算 - -
            // 速度还原.在jump中计算不灵活，改外面计算
            if (mIsJumpState)
            {
                // 已跳跃距离
                float fHaveJumpDistance = mPlayerObj.transform.position.z - mStartJumpPos;
                // 跳跃进度，通过Lerp反求出比值
                float fProgress = UnityEngine.Mathf.InverseLerp(0.0f, mTotalJumpDistance, fHaveJumpDistance);

                // Quadratic arc in progress p. The offset (-2s - 4h)p² + (4h + s)p is 0 at p = 0,
                // +h (total jump height) at p = 0.5 and -s (scene interval) at p = 1, so the actor
                // rises by h and lands s below its take-off point. With h = 2 and s = 3, p = 0.5
                // gives +2 and p = 1 gives -3.
                curHeight = (-2 * sceneHeight - 4 * totalJumpHeight) * fProgress * fProgress
                      + (4 * totalJumpHeight + sceneHeight) * fProgress + mStartJumpHeight;

                int power = 8;
                // The offset 32p² - 32p is 0 at both ends and -8 at p = 0.5, so the camera
                // distance dips from 11.55 to 3.55 mid-jump and then returns.
                float fCameraOffset = 4 * power * fProgress * fProgress - 4 * power * fProgress;
                // 镜头
                World.Instance.GameMode.CameraController.CameraSettings.Distance = 11.55f + fCameraOffset;

                // InverseLerp clamps to exactly 1 once the distance travelled reaches
                // mTotalJumpDistance, so this compare fires. The landing height then becomes the
                // new base y, and the landing bounce starts.
                if(fProgress == 1)
                {
                    mIsJumpState = false;
                    mStartJumpHeight = curHeight;
                    CoroutineManager.Instance.Start(StartJumpAnim());
                }
            }

            // --- 加速判断，和值计算 ---
            // 当前速度表现 获取 差值 辅助变量
            float rVelocityThreshold = Mathf.InverseLerp(0.0f, mAcceleratioTime, mCurSpeedAccTime);//InverseLerp计算反比索引
            // Speed ramps linearly from the initial to the maximum value over mAcceleratioTime
            // seconds, then holds because InverseLerp clamps. With 0.1 to 0.3 over 10 s, after 5 s
            // the speed is 0.2. An acceleration time of 0 makes InverseLerp return 0, which keeps
            // the initial speed.
            mVelocity = Mathf.Lerp(mInitVelocity, mMaxVelocity, rVelocityThreshold); //Lerp根据索引 计算当前速度

            // 移动 X不变，z变化，z做加法，y取当前高度
            mPlayerObj.transform.position += new Vector3(0, 0, mVelocity);
            // Speed is added to z once per frame without deltaTime, so it is distance per frame.
            // The y set on the line above is then replaced with the computed height.
            mPlayerObj.transform.position = new Vector3(mPlayerObj.transform.position.x, curHeight, mPlayerObj.transform.position.z);

            mCurSpeedAccTime += Time.deltaTime;

            // * 加X位置改变，移动这次结束之后X位置不改变
            int rOffsetValue = 1;
            // From 98% of level progress the lane target becomes x = 0, so the actor is pulled to
            // the centre for the finish.
            if (World.Instance.GameMode.GetCurGameProgress() >= 0.98f)
            {
                rOffsetValue = 0;
            }


            var rPlayerTransform = mPlayerObj.transform;
            var rTouch = TouchInput.Instance.GetTouch(0);
            // A new 0.4 s tween toward the current lane's x is started on every frame; the last
            // frame's one is killed first, so no tween pulls the actor back to a stale position.
            mLaneTween?.Kill();
            if (mIsRight)
            {
                // The target keeps this frame's y and z and sets x to +rOffsetValue, so the tween
                // pulls x toward the right lane value.
                mLaneTween = DOTween.To
                 (
                     () => rPlayerTransform.position,
                     x => rPlayerTransform.position = x,
                     new Vector3(rOffsetValue, rPlayerTransform.position.y, rPlayerTransform.position.z),
                     0.4f
                 );

                // Only touch 0 in its Began phase counts, so holding a finger down does not repeat
                // the switch.
                if(rTouch !=null && rTouch.phase == TouchPhase.Began) 
                {
                    if (Account.Instance.GameActor.Value.IsShake)
                    {
                        ShakeManager.Instance.ShakeOnce();
                    }
                    // Each new touch adds 0.2 s to mTouchScreenTime, and the lane flips only if
                    // Time.time is past that sum. After 10 touches the sum is 2.0, so a touch at
                    // Time.time 1.5 raises it to 2.2 and does not switch. Initialize and Reset set
                    // the sum back to 0.
                    mTouchScreenTime += 0.20f;
                    if (Time.time > mTouchScreenTime)
                    {
                        mIsRight = false;
                    }
                }

            }
            else
            {
                 mLaneTween = DOTween.To
                 (
                     () => rPlayerTransform.position,
                     x => rPlayerTransform.position = x,
                     new Vector3(-rOffsetValue, rPlayerTransform.position.y, rPlayerTransform.position.z),
                     0.4f
                 );
                 if(rTouch !=null && rTouch.phase == TouchPhase.Began)
                {
                    if (Account.Instance.GameActor.Value.IsShake)
                    {
                        ShakeManager.Instance.ShakeOnce();
                    }
                    mTouchScreenTime += 0.20f;
                    if (Time.time > mTouchScreenTime)
                    {
                        mIsRight = true;
                    }
                }
            }
            // Speed effects update only while the stage is GameStarting and at least one LV0 part
            // was found.
            if (EffectList.Count !=0 && World.Instance.GameMode.StageState ==GameStageState.GameStarting)
            {
                World.Instance.GameMode.VelocityChangeEffect(mVelocity, EffectList);
            }
            
            if (CheckLevelCompleted())
            {
                // Full progress stops the actor and ends the game as a win; destination pickups
                // run only on frames before that.
                mVelocity = 0.0f;
                World.Instance.GameMode.EndGame(true);
            }
            else
            {
                ReachTheDestination();
            } 
        }
        // 是否通关
        private bool CheckLevelCompleted()
        {
            var gameProgress = World.Instance.GameMode.GetCurGameProgress();
            // Progress at or above 1 counts as completed; the same progress above 0.98 has already
            // centred the lane.
            return gameProgress >= 1;
        }

        // 射线检测碰撞
        #region method
        void RayToCheckCollision()
        {     
            // While invincible, every wall is ignored.
            if (mIsInvincible)
            {
                return;
            }
            if (this.mPlayerObj == null)
            {
                return;
            }

            // Rays start 0.6 behind the actor. The forward ray of length 1.2 reaches 0.6 ahead,
            // and the side rays reach 0.4 to each side. Only a nearest hit on the Wall layer
            // kills: the first one ends the game as a loss, hides the model and zeroes speed.
            Vector3 rayOriginPos = mPlayerObj.transform.localPosition - Vector3.forward * 0.6f;

            Ray rayFwd = new Ray(rayOriginPos, Vector3.forward);
            Ray rayL = new Ray(rayOriginPos, Vector3.left);
            Ray rayR = new Ray(rayOriginPos, Vector3.right);

            RaycastHit hitFwd;
            if (Physics.Raycast(rayFwd, out hitFwd, 1.2f))
            {
                if (hitFwd.collider.gameObject.layer == LayerMask.NameToLayer("Wall"))
                {
                    World.Instance.GameMode.EndGame(false);
                    World.Instance.GameMode.Actor.PlayerObj.SetActive(false);
                    mVelocity = 0.0f;
                    return;
                }
            }

            RaycastHit hitL;
            if (Physics.Raycast(rayL, out hitL, 0.4f))
            {
                if (hitL.collider.gameObject.layer == LayerMask.NameToLayer("Wall"))
                {
                    World.Instance.GameMode.EndGame(false);
                    World.Instance.GameMode.Actor.PlayerObj.SetActive(false);
                    mVelocity = 0.0f;
                    return;
                }
            }

            RaycastHit hitR;
            if (Physics.Raycast(rayR, out hitR, 0.4f))
            {
                if (hitR.collider.gameObject.layer == LayerMask.NameToLayer("Wall"))
                {
                    World.Instance.GameMode.EndGame(false);
                   World.Instance.GameMode.Actor.PlayerObj.SetActive(false);
                    mVelocity = 0.0f;
                    return;
                }
            }
        }
        void AddDiaWhenCollision()
        {
            if (this.mPlayerObj == null)
            {
                return;
            }

            // Uses the same ray layout as the wall check. A Diamond-tagged collider is hidden and
            // adds one to the account's DiamondCount, and the returns allow at most one pickup per
            // frame, with the forward ray checked first.
            Vector3 rayOriginPos = mPlayerObj.transform.localPosition - Vector3.forward * 0.6f;

            Ray rayFwd = new Ray(rayOriginPos, Vector3.forward);
            Ray rayL = new Ray(rayOriginPos, Vector3.left);
            Ray rayR = new Ray(rayOriginPos, Vector3.right);

            RaycastHit hitFwd;
            if (Physics.Raycast(rayFwd, out hitFwd, 1.2f))
            {
                if (hitFwd.collider.tag == "Diamond")
                {
                    hitFwd.collider.gameObject.SetActive(false);
                    Account.Instance.GameActor.Value.DiamondCount += 1;
                    
                    return;
                }
            }

            RaycastHit hitL;
            if (Physics.Raycast(rayL, out hitL, 0.4f))
            {
                    
                if (hitL.collider.tag == "Diamond")
                {                   
                    hitL.collider.gameObject.SetActive(false);
                    Account.Instance.GameActor.Value.DiamondCount += 1;
                    return;
                }
            }

            RaycastHit hitR;
            if (Physics.Raycast(rayR, out hitR, 0.4f))
            {
                if (hitR.collider.tag == "Diamond")
                {                                 
                    hitR.collider.gameObject.SetActive(false);
                    Account.Instance.GameActor.Value.DiamondCount += 1;
                    return;
                }               
            }
        }
        void IsInJumpState()
        {
            if (this.mPlayerObj == null)
            {
                return;
            }

            // Looks up to 3.6 units ahead (4 units from a point 0.4 behind). On a LastPoint hit
            // the jump begins here, and this z and y become the origin of the arc.
            Vector3 rayOriginPos = mPlayerObj.transform.position - Vector3.forward * 0.4f;

            Ray rayFwd = new Ray(rayOriginPos, Vector3.forward);

            RaycastHit hitFwd;
            if (Physics.Raycast(rayFwd, out hitFwd, 4.0f))
            {
                if (hitFwd.collider.tag == "LastPoint")
                {
                    mIsJumpState = true;
                    mStartJumpPos = mPlayerObj.transform.position.z;
                    mStartJumpHeight = mPlayerObj.transform.position.y;
                    return;
                }
            }
        }    
        void ReachTheDestination()
        {
            if (this.mPlayerObj == null)
            {
                return;
            }

            // Three parallel forward rays 0.2 apart in x (left at -0.2, right at +0.2) each reach
            // 2.6 ahead. They hide at most one DestinationDia object per frame, and nothing is
            // counted.
            Vector3 rayFwdOriginPos = mPlayerObj.transform.position - Vector3.forward * 0.4f;
            Vector3 rayLOriginPos = rayFwdOriginPos + Vector3.left * 0.2f;
            Vector3 rayROriginPos = rayFwdOriginPos - Vector3.left * 0.2f;

            Ray rayFwd = new Ray(rayFwdOriginPos, Vector3.forward);
            Ray rayL = new Ray(rayLOriginPos, Vector3.forward);
            Ray rayR = new Ray(rayROriginPos, Vector3.forward);

            RaycastHit hitFwd;
            if (Physics.Raycast(rayFwd, out hitFwd, 3.0f))
            {
                if (hitFwd.collider.CompareTag("DestinationDia"))
                {
                    hitFwd.collider.gameObject.SetActive(false);
                    return;
                }
            }

            RaycastHit hitL;
            if (Physics.Raycast(rayL, out hitL, 3.0f))
            {
                if (hitL.collider.CompareTag("DestinationDia"))
                {
                    hitL.collider.gameObject.SetActive(false);
                    return;
                }
            }

            RaycastHit hitR;
            if (Physics.Raycast(rayR, out hitR, 3.0f))
            {
                if (hitR.collider.CompareTag("DestinationDia"))
                {
                    hitR.collider.gameObject.SetActive(false);
                    return;
                }
            }
        }
        #endregion
    }
}
