/*
 * Runs the customer controls of the main HUD. A manual attract button fills a progress bar and
 * adds one waiting customer per full bar. An invite button with a cooldown enters the outside shop
 * and then replays the same fill step many times over about six seconds. A waiting-queue badge
 * shows random urge bubbles. Update drives it all: once a second it refreshes the bar, the
 * cooldown and the queue, and on every frame it times the bubbles and the invite ticks. During the
 * cooldown, fast manual clicking or pressing invite opens AttractCustomPanel, which gets this item
 * and can call DoInviteCustom after a reward ad.
 */
using DG.Tweening;
using Framework.UI;
using JacobGames.SuperInvoke;
using Ohayoo.RDCenter.uGUI;
using System;
using System.Collections.Generic;
using System.Linq;
using ToolGenerate;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZalvaNor.Game
{
    public class NPCItem : MainBtnItem
    {
        public GameObject LeafletsBtn;
        public GameObject ForGuestBtn;
        public Slider attrackCustomPrgressBar;
        public Text inviteCustomCDText;
        public GameObject waitingQueue;
        public Text waitingQueueCountText;
        public GameObject lessIcon;
        public GameObject moreIcon;
        public GameObject waitMsg;
        public Text waitMsgText;
        public GameObject hand;
        public GameObject hand1;
        public Animator leafletsAnimator;
        public GameObject leafletsEffect;

        public UIFrameAnimation uIFrameAnimation;
        public Text CustomerAddText;

        #region 玩家主动招揽顾客
        private NPCModule npcModule;
        /// <summary>
        /// Fill of the attract bar in percent; each step adds CallInBar, and reaching 100 adds a
        /// customer and resets it to 0.
        /// </summary>
        private int attrackNPCProgress;
        /// <summary>
        /// Invite cooldown in seconds, compared with differences of GameTimeUtil.GetUnixTime
        /// values.
        /// </summary>
        private int inviteNPCCD;
        /// <summary>
        /// Queue cap; player clicks and the invite button stop at or above it, but the invite ticks
        /// do not check it.
        /// </summary>
        private int maxQueueCount;
        string forGuestTutorial = "tutorial_Drainage1";
        string leafletsTutorial = "tutorial_Drainage2";
        #endregion

        #region 页面动态元素必要参数
        /// <summary>
        /// Counts down to the next once-a-second refresh in Update.
        /// </summary>
        float updateCheckTimer = 1;
        /// <summary>
        /// Seconds until the next automatic bubble; at 0 or below, no countdown runs.
        /// </summary>
        float nextUrgeMsgCountDown;
        float urgeMsgShowCountDown;
        /// <summary>
        /// Seconds the current bubble stays visible; -1 means none is shown.
        /// </summary>
        float showUrgeMsgCountDown = -1;


        float showUrgeMsgMinDuration;
        float showUrgeMsgMaxDuration;
        List<string> autoUrgeCandidate = new List<string>();
        List<string> clickUrgeCandidate = new List<string>();
        #endregion

        #region 玩家点击广告参数
        /// <summary>
        /// Unix time at which the current click-counting window ends; 0 means no window has started
        /// yet.
        /// </summary>
        long clickAttrackShowADTimer;
        int clickAttrackCount;
        /// <summary>
        /// Ad prompts opened by fast clicking during this cooldown, capped by CallSomeInParam3;
        /// reset with the other click counters when the cooldown ends.
        /// </summary>
        int clickAttrcakShowADCount;
        /// <summary>
        /// Unix time of the last fast-click ad prompt, used for the CallSomeInParam4 gap.
        /// </summary>
        long lastShowADTime;
        #endregion

        int ifGuidedCondition;
        int ifGuidedShowMaxTime;
        /// <summary>
        /// Times the guide hand has been shown, stored under NPCItem_ForGustBtn through ZBS.PPE and
        /// read back in Init, so the CallGuideTimes cap counts earlier shows.
        /// </summary>
        int ifGuidedShowCurrTime;
        bool showHandle;
        /// <summary>
        /// True while the invite ticks run; it blocks both buttons and the regular bar refresh.
        /// </summary>
        bool bPlayInviteAnim;
        /// <summary>
        /// Seconds between invite ticks, also used as each tick's bar tween length.
        /// </summary>
        float inviteAddInterval;
        int inviteAddTimes;
        float inviteAddTimer;
        /// <summary>
        /// Current bar tween; a new fill kills it, while a reset to 0 waits for it to finish.
        /// </summary>
        Tween tween;
        string mainPanel = "MainPanel";
        string balancePanel = "BalancePanel";

        public override void Init()
        {
            npcModule = Game.Instance.GetModule<NPCModule>();
            inviteNPCCD = OConstTable.GetConst("CallSomeInCD", 0);
            maxQueueCount = OConstTable.GetConst("CusWaitMax2", 0);
            ifGuidedCondition = OConstTable.GetConst("CallGuideNum", 0);
            ifGuidedShowMaxTime = OConstTable.GetConst("CallGuideTimes", 0);
            ifGuidedShowCurrTime = ZBS.PPE.GetInt("NPCItem_ForGustBtn", 0);
            // Progress is still 0 here, so this only hides the bar.
            UpdateAttrackCustomProgressBar(0.2f);
            UpdateInviteCustomCountdown();
            UpdateWaitingQueue();
            List<int> urgeTimeConfig = OConstTable.GetIntList("UrgeChatTime");
            // Needs exactly two values, the minimum and maximum seconds between bubbles; otherwise
            // nextUrgeMsgCountDown stays 0 and no automatic bubble is ever scheduled.
            if (urgeTimeConfig != null && urgeTimeConfig.Count == 2)
            {
                showUrgeMsgMinDuration = urgeTimeConfig[0];
                showUrgeMsgMaxDuration = urgeTimeConfig[1];
                nextUrgeMsgCountDown = UnityEngine.Random.Range(showUrgeMsgMinDuration, showUrgeMsgMaxDuration);
            }
            else
            {
                ADebug.LogW("NPCItem", "Invalid const config : UrgeChatTime");
            }

            string strUrgeConfig = OConstTable.GetStrConst("UrgeChat");
            if (!string.IsNullOrEmpty(strUrgeConfig))
            {
                // Comma-separated string table keys, one picked at random per bubble.
                string[] candidates = strUrgeConfig.Split(',');
                autoUrgeCandidate = candidates.ToList();
            }

            string strClickUrgeConfig = OConstTable.GetStrConst("UrgeClickChat");
            if (!string.IsNullOrEmpty(strClickUrgeConfig))
            {
                string[] clickCandidates = strClickUrgeConfig.Split(',');
                clickUrgeCandidate = clickCandidates.ToList();
            }

            waitMsg.SetActive(false);

            //  新手引导相关
            Messenger.AddListener<string>(MessageName.MN_TUTORIAL_END, OnTutorialFinish);
            // Each button starts visible only if its tutorial is already finished; tutorials that
            // end later are handled through OnTutorialFinish.
            CheckTutorial(forGuestTutorial);
            CheckTutorial(leafletsTutorial);
        }

        private void OnTutorialFinish(string tutorialId) {
            CheckTutorial(tutorialId);
        }

        private void CheckTutorial(string tutorialId) {
            TutorialModule tutorialModle = Game.Instance.GetModule<TutorialModule>();
            // Ids other than the two button tutorials are ignored.
            if (tutorialId == forGuestTutorial) {
                ForGuestBtn.SetActive(tutorialModle.tutorialData.IsFinished(tutorialId));
            }
            else if (tutorialId == leafletsTutorial) {
                LeafletsBtn.SetActive(tutorialModle.tutorialData.IsFinished(tutorialId));
            }
        }

        private void OnDestroy() {
            Messenger.RemoveListener<string>(MessageName.MN_TUTORIAL_END, OnTutorialFinish);
        }

        private void OnEnable()
        {
            // Subscribed only while enabled, so guide requests sent while the item is inactive
            // have no effect.
            Messenger.AddListener("MN_OnPreTaskGoToManually", OnPreTaskGoToManually);
            Messenger.AddListener("MN_OnPreTaskGoToManuallyMutl", OnPreTaskGoToManuallyMutl);
        }

        private void OnDisable()
        {
            Messenger.RemoveListener("MN_OnPreTaskGoToManually", OnPreTaskGoToManually);
            Messenger.RemoveListener("MN_OnPreTaskGoToManuallyMutl", OnPreTaskGoToManuallyMutl);
        }

        public void OnAttrackCustomBtnClick()
        {
            if (bPlayInviteAnim)
            {
                return;
            }

            OnAttrackBtnClickImpl(false);
        }

        /// <summary>
        /// Shared fill step: isInvite false is a player click, true is one invite tick from Update.
        /// Example with CallInBar 25: four steps take the bar to 25, 50, 75 and 100, and the fourth
        /// adds one customer and resets the bar. Any amount above 100 is dropped because progress
        /// goes back to 0.
        /// </summary>
        private void OnAttrackBtnClickImpl(bool isInvite)
        {
            if (!Game.Instance.GetModule<SystemUnlockModule>().IsSystemUnlock(SystemType.NORMAL_NPC))
            {
                return;
            }

            if (hand)
            {
                hand.gameObject.SetActive(false);
                showHandle = false;
            }

            // Only player clicks are refused on a full queue; invite ticks continue and can add
            // customers beyond maxQueueCount.
            if (!isInvite && (npcModule.GetWaitingNPCCount() >= maxQueueCount))
            {
                TopTip.ShowSysTip(OStringTable.GetString("TID_WAIT_IS_FULL"));
                return;
            }

            if (!isInvite)
            {
                // Only player clicks count toward the fast-click ad prompt.
                CheckClickAttrackCustomShowADParam();
            }

            attrackNPCProgress += OConstTable.GetConst("CallInBar", 0);
            if (isInvite)
            {
                // Each tick's tween lasts one tick interval, so the bar moves without pauses
                // during an invite.
                UpdateAttrackCustomProgressBar(inviteAddInterval);
            }
            else
            {
                UpdateAttrackCustomProgressBar(0.2f);
            }
            if (attrackNPCProgress >= 100)
            {
                // The bar has just been tweened to full; resetting progress to 0 lets the next
                // refresh hide the bar once that tween ends.
                npcModule.AddNormalNPCQueueCount(1);
                if (!isInvite)
                {
                    BIHelper.instance.OnButtonClick("招客按钮");
                }
                attrackNPCProgress = 0;
                UpdateWaitingQueue();

                if (!isInvite)
                {
                    // Invites announce their whole count once in DoInviteCustom instead of once
                    // per customer.
                    Messenger.Broadcast("MN_ManuallyAddCustom", 1);
                }
            }

            if (!isInvite)
            {
                uIFrameAnimation.StartShow(0, null);

                //顾客进来提示音只有在手动招1个时有。自动和吆喝都不出声音。
                Game.Instance.GetModule<AudioModule>().PlaySound(3001);
                
            }
        }

        public void OnInviteCustomBtnClick()
        {
            // Ignored while invite ticks run or while already in the outside shop.
            if (bPlayInviteAnim || Game.Instance.GetModule<OutsideShopModule>().IsOutsideShop)
            {
                return;
            }

            if (!Game.Instance.GetModule<SystemUnlockModule>().IsSystemUnlock(SystemType.NORMAL_NPC))
            {
                return;
            }

            if (hand1)
            {
                hand1.gameObject.SetActive(false);
            }

            if (npcModule.GetWaitingNPCCount() >= maxQueueCount)
            {
                TopTip.ShowSysTip(OStringTable.GetString("TID_WAIT_IS_FULL"));
                return;
            }

            // During the cooldown the panel opens in timer mode (true) with this item as the
            // object whose DoInviteCustom the reward ad calls; otherwise the invite runs at once.
            long lastInviteTime = npcModule.GetLastInviteNPCTime();
            if ((GameTimeUtil.GetUnixTime() - lastInviteTime) < inviteNPCCD)
            {
                // show ad Tip
                var window = OhayooUGUI.GetOrOpenPanelUIWindow("AttractCustomPanel");
                window.GetUserData("_", true).userObject = true;
                window.GetUserData("_", true).userUnityObj = this;
            }
            else
            {
                DoInviteCustom();
            }
        }

        public void DoInviteCustom()
        {
            long currTime = GameTimeUtil.GetUnixTime();
            // The cooldown starts when the invite is triggered, before the shop callback runs, and
            // the countdown text is refreshed right away.
            npcModule.RecordLastInviteNPCTime(currTime);
            UpdateInviteCustomCountdown();
            Game.Instance.GetModule<OutsideShopModule>().EnterOutsideShop(()=> {
                int roundPercent = OConstTable.GetConst("CallInBar");
                int onceParam = OConstTable.GetConst("CallSomeIn");
                // Example: CallInBar 30 and CallSomeIn 3 give ceil(100/30) = 4 ticks per customer
                // and 12 ticks 0.5 s apart, so three customers arrive over about 6 s.
                int roundNum = Mathf.CeilToInt(100f / roundPercent);
                inviteAddTimes = roundNum * onceParam;
                inviteAddInterval = 6f / inviteAddTimes;
                bPlayInviteAnim = true;
                inviteAddTimer = 0;

                // Sent once with the full count, while the ticks add the customers to the queue
                // one by one.
                Messenger.Broadcast("MN_ManuallyAddCustom", onceParam);
            });
        }

        public void OnWaitQueueClick()
        {
            ShowUrgeText(true);
            BIHelper.instance.OnButtonClick("队列按钮");
        }

        void UpdateAttrackCustomProgressBar(float duration = 0.2f)
        {
            // Unity's destroyed-object check; nothing is touched after destruction.
            if(!this)
            {
                return;
            }

            if (duration <= 0)
            {
                duration = 0.2f;
            }
            if (attrackNPCProgress == 0)
            {

                // A running fill keeps playing, and the bar is hidden and cleared only when it
                // completes, so a fill to full is seen before the bar disappears.
                if (tween != null && tween.active)
                {
                    tween.onComplete += () => {
                        if(this)
                        {
                            attrackCustomPrgressBar.gameObject.SetActive(false);
                            attrackCustomPrgressBar.value = 0f;
                        }
                    };

                }
                else
                {
                    attrackCustomPrgressBar.gameObject.SetActive(false);
                    attrackCustomPrgressBar.value = 0f;
                }


                return;
            }
            else
            {
                attrackCustomPrgressBar.gameObject.SetActive(true);
            }

            float newValue = attrackNPCProgress / 100f;
            if (tween != null && tween.active)
            {
                tween.Kill();
            }
            tween = null;
            // A lower target jumps to 0 first, so the bar always fills upward; from 0.75 to 0.25
            // it restarts at 0.
            if (newValue < attrackCustomPrgressBar.value)
            {
                attrackCustomPrgressBar.value = 0;
            }
            tween = attrackCustomPrgressBar.DOValue(newValue, duration);

            if (attrackNPCProgress >= 100)
            {
                // The +1 text is delayed until the fill tween should have ended.
                SuperInvoke.Run(ShowCustomAddOne, duration);
            }
        }

        void ShowCustomAddOne()
        {
            if(this)
            {
                // Each call clones the template text, so several can be on screen at once; each
                // clone moves to a fixed anchored position, fades to transparent over 2 s and is
                // destroyed when the move completes.
                Text t = Instantiate(CustomerAddText, CustomerAddText.transform.parent);
                t.gameObject.SetActive(true);
                t.rectTransform.anchoredPosition3D = CustomerAddText.rectTransform.anchoredPosition3D;
                float animDuration = 2;
                t.rectTransform.DOAnchorPos(new Vector2(-11.2f, 156.7f), animDuration).onComplete = () =>
                {
                    if (this && t)
                    {
                        Destroy(t.gameObject);
                    }
                };
                t.DOColor(new Color(0, 0, 0, 0), animDuration);
            }
        }

        void UpdateInviteCustomCountdown()
        {
            long currTime = GameTimeUtil.GetUnixTime();
            long lastInviteTime = npcModule.GetLastInviteNPCTime();
            long passDuration = (currTime - lastInviteTime);
            // Cooldown over: the timer text is cleared, the fast-click ad counters are reset for
            // the next cooldown, and the leaflets animation and effect restart.
            if (passDuration >= inviteNPCCD)
            {
                inviteCustomCDText.text = "";
                clickAttrackShowADTimer = 0;
                clickAttrackCount = 0;
                clickAttrcakShowADCount = 0;
                leafletsAnimator.enabled = true;

                if (!leafletsEffect.activeSelf)
                {
                    leafletsEffect.gameObject.SetActive(true);
                }
            }
            else
            {
                TimeSpan span = TimeSpan.FromSeconds(inviteNPCCD - passDuration);
                // Minutes and zero-padded seconds; 65 s left shows as 1:05.
                inviteCustomCDText.text = string.Format("{0}:{1}{2}", span.Minutes, span.Seconds < 10 ? "0" : "", span.Seconds);
                // Disabling the animator leaves its last pose, so the rotation is set back to zero
                // by hand.
                leafletsAnimator.enabled = false;
                (leafletsAnimator.transform as RectTransform).localRotation = Quaternion.Euler(Vector2.zero);

                if (leafletsEffect.activeSelf)
                {
                    leafletsEffect.gameObject.SetActive(false);
                }

                if (!showHandle) // 召唤指引显示
                {
                    // The guide hand shows only if GameUtility.CheckOnlyOpenPanelWindow passes for
                    // MainPanel and BalancePanel, the stored count is under CallGuideTimes, and
                    // waiting plus scene customers are fewer than CallGuideNum. showHandle blocks
                    // a repeat until a click or the pre-task guide clears it.
                    if (GameUtility.CheckOnlyOpenPanelWindow(new List<string> { mainPanel, balancePanel }))
                    {
                        if (ifGuidedShowMaxTime > ifGuidedShowCurrTime)
                        {
                            if (npcModule.GetWaitingNPCCount() + npcModule.GetSceneNPCCount() < ifGuidedCondition)
                            {
                                ShowHandle();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 召唤指引显示
        /// </summary>
        private void ShowHandle()
        {
            showHandle = true;
            ifGuidedShowCurrTime++;
            // Saved under the same key that Init reads.
            ZBS.PPE.SetInt("NPCItem_ForGustBtn", ifGuidedShowCurrTime);
            hand.gameObject.SetActive(true);
        }

        void UpdateWaitingQueue()
        {
            // The badge stays hidden until the decorate tutorial is finished, the customer system
            // is unlocked and at least one customer waits.
            if (!Game.Instance.GetModule<TutorialModule>().tutorialData.IsFinished("tutorial_Decorate"))
            {
                waitingQueue.SetActive(false);
                return;
            }

            if (!Game.Instance.GetModule<SystemUnlockModule>().IsSystemUnlock(SystemType.NORMAL_NPC))
            {
                waitingQueue.SetActive(false);
                return;
            }

            int waitingCount = npcModule.GetWaitingNPCCount();
            int waitIconNum = OConstTable.GetConst("WaitIconNum", 0);
            if (waitingCount == 0)
            {
                waitingQueue.SetActive(false);
                return;
            }
            else
            {
                waitingQueue.SetActive(true);
                // Example: with WaitIconNum 3, the less icon shows for 1 to 3 waiting customers
                // and the more icon from 4.
                lessIcon.SetActive(waitingCount <= waitIconNum);
                moreIcon.SetActive(waitingCount > waitIconNum);
            }

            waitingQueueCountText.text = $"X {waitingCount}";
            if (!waitingQueue.activeSelf)
            {
                nextUrgeMsgCountDown = UnityEngine.Random.Range(showUrgeMsgMinDuration, showUrgeMsgMaxDuration);
                waitMsg.SetActive(false);
            }
        }

        void ShowUrgeText(bool bClick)
        {
            // No bubble without a visible queue; the empty lists are also skipped. The wait for
            // the next bubble starts again, so bubbles come back once the queue shows.
            if (!waitingQueue.activeInHierarchy)
            {
                nextUrgeMsgCountDown = UnityEngine.Random.Range(showUrgeMsgMinDuration, showUrgeMsgMaxDuration);
                return;
            }

            string txtKey = null;
            List<string>  usedList;
            if (bClick)
            {
                usedList = clickUrgeCandidate;
            }
            else
            {
                usedList = autoUrgeCandidate;
            }

            // A list with no configured lines shows nothing and leaves both countdowns as they
            // were.
            if (usedList.Count == 0)
            {
                return;
            }
            int index = UnityEngine.Random.Range(0, usedList.Count);
            txtKey = usedList[index];
            waitMsgText.text = OStringTable.GetString(txtKey);
            // Showing any bubble restarts the wait for the next automatic one, and UrgeChatShow
            // sets how long this one stays.
            nextUrgeMsgCountDown = UnityEngine.Random.Range(showUrgeMsgMinDuration, showUrgeMsgMaxDuration);
            showUrgeMsgCountDown = OConstTable.GetFloatConst("UrgeChatShow", 0);
            waitMsg.SetActive(true);
        }

        private void Update()
        {
            updateCheckTimer -= UnityEngine.Time.deltaTime;
            if (updateCheckTimer <= 0)
            {
                // During the invite ticks the bar is driven by OnAttrackBtnClickImpl with its own
                // tween length, so this refresh is skipped.
                if (!bPlayInviteAnim)
                {
                    UpdateAttrackCustomProgressBar(0.2f);
                }

                UpdateInviteCustomCountdown();
                UpdateWaitingQueue();

                updateCheckTimer = 1.0f;
            }

            // A visible bubble counts down first, and the wait for the next one runs only while
            // none is shown; each fires once its value drops below 0.
            if (showUrgeMsgCountDown > 0)
            {
                showUrgeMsgCountDown -= UnityEngine.Time.deltaTime;
                if (showUrgeMsgCountDown < 0)
                {
                    waitMsg.SetActive(false);
                }
            }
            else if(nextUrgeMsgCountDown > 0)
            {
                nextUrgeMsgCountDown -= UnityEngine.Time.deltaTime;
                if (nextUrgeMsgCountDown < 0)
                {
                    ShowUrgeText(false);
                }
            }

            if (bPlayInviteAnim)
            {
                inviteAddTimer += Time.deltaTime;
                // At most one tick runs per frame, and the timer resets to 0 instead of keeping
                // the excess, so a slow frame does not catch up.
                if (inviteAddTimer >= inviteAddInterval)
                {
                    OnAttrackBtnClickImpl(true);
                    inviteAddTimer = 0;
                    --inviteAddTimes;
                    if (inviteAddTimes == 0)
                    {
                        bPlayInviteAnim = false;
                    }
                }
            }
        }

        private void OnPreTaskGoToManually()
        {
            // Shows the attract guide hand for 3 s, then hides it and clears showHandle so the
            // cooldown guide can show it again.
            if (hand)
            {
                hand.gameObject.SetActive(true);
                SuperInvoke.Run(() => {
                    if (this)
                    {
                        hand.gameObject.SetActive(false);
                        showHandle = false;
                    }
                }, 3f);
            }
        }

        private void OnPreTaskGoToManuallyMutl()
        {
            // Same for the invite guide hand, without touching showHandle.
            if (hand1)
            {
                hand1.gameObject.SetActive(true);
                SuperInvoke.Run(() => {
                    if (this)
                    {
                        hand1.gameObject.SetActive(false);
                    }
                }, 3f);
            }
        }

        private void CheckClickAttrackCustomShowADParam()
        {
            // No more prompts once CallSomeInParam3 have been opened in this cooldown.
            if (clickAttrcakShowADCount >= OConstTable.GetConst("CallSomeInParam3"))
            {
                // reach max show count
                return;
            }

            long lastInviteTime = npcModule.GetLastInviteNPCTime();
            // Outside the cooldown an invite is available, so clicks are not counted.
            if ((GameTimeUtil.GetUnixTime() - lastInviteTime) > inviteNPCCD)
            {
                // Can immediately add
                return;
            }

            // Clicks are counted in windows of CallSomeInParam1 seconds; the first click starts a
            // window, and a click after it ends starts a new one from 0.
            if (clickAttrackShowADTimer == 0)
            {
                clickAttrackShowADTimer = GameTimeUtil.GetUnixTime() + OConstTable.GetConst("CallSomeInParam1");
            }
            if (GameTimeUtil.GetUnixTime() >= clickAttrackShowADTimer)
            {
                clickAttrackShowADTimer = GameTimeUtil.GetUnixTime() + OConstTable.GetConst("CallSomeInParam1");
                clickAttrackCount = 0;
            }

            clickAttrackCount++;
            // Example: with Param1 10 and Param2 5, the fifth click within 10 s opens the panel
            // with false, the general text. If the last such prompt was at most CallSomeInParam4
            // seconds ago, the count is kept and the next click checks again.
            if (clickAttrackCount >= OConstTable.GetConst("CallSomeInParam2"))
            {
                if((GameTimeUtil.GetUnixTime() - lastShowADTime) <= OConstTable.GetConst("CallSomeInParam4"))
                {
                    return;
                }

                var window = OhayooUGUI.GetOrOpenPanelUIWindow("AttractCustomPanel");
                window.GetUserData("_", true).userObject = false;
                window.GetUserData("_", true).userUnityObj = this;

                clickAttrcakShowADCount++;
                clickAttrackCount = 0;
                lastShowADTime = GameTimeUtil.GetUnixTime();
            }
        }
    }
}
