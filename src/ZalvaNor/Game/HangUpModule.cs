/*
 * Runs an offline gold ledger that starts once the decoration with id _offlineUnlockItem is
 * bought. Gold grows with the whole time blocks elapsed since _lastTime and is capped by an upper
 * limit. Init loads the saved state and subscribes to purchases. Inited either unlocks from an
 * owned item or shows the UI if enough has accrued. OnUpdate polls each second to broadcast
 * "MN_ShowHangUpUI". GetReward and GetDoubleReward pay out, clear the starting bonus, restart the
 * timer and save. State is kept in ZBS.PPE under keys prefixed with the class name.
 */
using System;
using UnityEngine;

namespace ZalvaNor.Game
{
    /// <summary>
    /// 记账本
    /// </summary>
    public class HangUpModule : GameModuleBase
    {
        private DebugUtils.DebugHelper debug = ADebug.DebugCreater("HangUpModule");
        private int _offlineUnlockItem;         //记账本解锁道具Id（用来判断是否解锁）
        private bool _openHangUp;               //是否开启计账系统
        private DateTime _lastTime;             //上次操作时间
        /// <summary>
        /// Set when "MN_ShowHangUpUI" is broadcast with true and cleared when a reward is claimed;
        /// it switches OnUpdate between its check loop and its refresh loop.
        /// </summary>
        private bool _showUI;

        public bool ShowUI => _showUI;

        /// <summary>
        /// The count last broadcast while the UI is shown, compared in OnUpdate so the refresh
        /// message is sent only when the value changes.
        /// </summary>
        private int _preCount;
        private int _firstTimeGold;             //金币数值

        public override void Init()
        {
            base.Init();
            _offlineUnlockItem = OConstTable.GetConst("OffLineUnlockItem");
            Messenger.AddListener<int>("MN_Decoration_Buy", OnBuyDecoration);
            
            //数据记录
            _openHangUp = ZBS.PPE.GetBool(nameof(HangUpModule) + "_Open");
            _lastTime = ZBS.PPE.GetDateTime(nameof(HangUpModule) + "_LastTime");
            _firstTimeGold = ZBS.PPE.GetInt(nameof(HangUpModule) + "_FirstTime");
            // Replaces the field initializer value 0.05 with the configured share.
            _percentage = OConstTable.GetFloatConst("OffLineShowPer");
        }

        public override void Inited()
        {
            base.Inited();     
            if (!_openHangUp)
            {
                DecorationsModule decorationsModule = Game.Instance.GetModule<DecorationsModule>();
                decorationsModule.GetAllBuyDecoration();
                // Unlocks when the item is already owned at startup; unlike OnBuyDecoration, this
                // path keeps the loaded _firstTimeGold instead of setting OffLinePreReward.
                if (decorationsModule.CheckIdBuy(_offlineUnlockItem))
                {
                    _openHangUp = true;
                    _lastTime = GameTimeUtil.GetCurrentDateTime();
                    SaveData();
                }
            }
            else
            {
                if (CheckOfflineValue())
                {
                    _showUI = true;
                    Messenger.Broadcast("MN_ShowHangUpUI", true);
                }
            }
        }

        /// <summary>
        /// 购买解锁道具--开始计账
        /// </summary>
        /// <param name="id"></param>
        private void OnBuyDecoration(int id)
        {
            if (!_openHangUp)
            {
                if (id == _offlineUnlockItem)
                {
                    _openHangUp = true;
                    _lastTime = GameTimeUtil.GetCurrentDateTime();
                    // A starting bonus that GetHangUpCount adds to the first payout; both reward
                    // methods reset it to 0.
                    _firstTimeGold = OConstTable.GetConst("OffLinePreReward");
                    SaveData();
                    debug.Log(" [OnBuyDecoration] 开始记账");
                }
            }
        }

        private void SaveData()
        {
            ZBS.PPE.SetBool(nameof(HangUpModule) + "_Open", _openHangUp);
            ZBS.PPE.SetDateTime(nameof(HangUpModule) + "_LastTime", _lastTime);
            ZBS.PPE.SetInt(nameof(HangUpModule) + "_FirstTime", _firstTimeGold);
        }

        /// <summary>
        /// 检测计账本能否计算
        /// </summary>
        /// <returns></returns>
        public bool CheckOfflineValue()
        {
            var balanceModule = Game.Instance.GetModule<BalanceModule>();
            if (balanceModule != null)
            {               //离线收益与离线记账本
                int offlineAdd = OConstTable.GetConst("OffLineBaseMax");
                int offlineUpper = balanceModule.GetCurrency(BalanceModule.ECurrencyType.eCT_OfflineUpperLimit) + offlineAdd;
                // Example: OfflineUpperLimit 1500 plus OffLineBaseMax 500 gives 2000; with
                // _percentage 0.05 the UI shows once the count reaches 100. Returns false when
                // BalanceModule is missing.
                if (GetHangUpCount() >= offlineUpper * _percentage)        
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 获取计账本显示的金币数值
        /// </summary>
        /// <returns></returns>
        public int GetHangUpCount()
        {
            BalanceModule blm = Game.Instance.GetModule<BalanceModule>();
            int offlineAdd = OConstTable.GetConst("OffLineBaseMax");
            int outTimeConst = OConstTable.GetConst("OffLinePre");

            int offlineUpper = blm.GetCurrency(BalanceModule.ECurrencyType.eCT_OfflineUpperLimit) + offlineAdd;
            if (_openHangUp)
            {
                // DateTime.MinValue means no start time was ever saved, so the ledger reports 0.
                if (_lastTime != DateTime.MinValue)
                {
                    int count = _firstTimeGold;
                    var span = GameTimeUtil.GetCurrentDateTime() - _lastTime;
                    if ((int)span.TotalSeconds > 0)
                    {
                        //间隔时间
                        float t = (int)(span.TotalSeconds / outTimeConst) * outTimeConst / 60f;
                        //收益
                        count += (int)(EveryMinutes() * t);
                    }

                    // The starting bonus plus time earnings are capped at the same upper limit
                    // CheckOfflineValue uses.
                    count = count > offlineUpper ? offlineUpper : count;
                    return count;
                }
            }
            return 0;
        }

        /// <summary>
        /// 每分钟收益
        /// </summary>
        /// <returns></returns>
        public int EveryMinutes()
        {
            var balanceModule = Game.Instance.GetModule<BalanceModule>();
            int offlineAdd = OConstTable.GetConst("OffLineBaseAdd");
            // The per-minute rate is the eCT_OfflineEff balance plus the OffLineBaseAdd constant.
            return balanceModule.GetCurrency(BalanceModule.ECurrencyType.eCT_OfflineEff) + offlineAdd;
        }

        /// <summary>
        /// 领取
        /// </summary>
        public void GetReward(Vector2 screenPos)
        {
            // The count must be read before _lastTime and _firstTimeGold are reset.
            Game.Instance.GetModule<BalanceModule>().AddCurrency(BalanceModule.ECurrencyType.eCT_Gold, GetHangUpCount(), true, true, screenPos.x, screenPos.y, null, "记账本奖励", "1");
            _openHangUp = true;
            _lastTime = GameTimeUtil.GetCurrentDateTime();
            _showUI = false;
            _firstTimeGold = 0;
            Messenger.Broadcast("MN_ShowHangUpUI", false);
            SaveData();
        }

        /// <summary>
        /// 双倍领取
        /// </summary>
        public void GetDoubleReward(Vector2 screenPos)
        {
            var balanceModule = Game.Instance.GetModule<BalanceModule>();
            // Doubles the already capped count, so this payout can reach twice the upper limit.
            int val = GetHangUpCount() * 2;
            balanceModule.AddCurrency(BalanceModule.ECurrencyType.eCT_Gold, val, true, true, screenPos.x, screenPos.y, null, "记账本奖励", "2");
            // The same reset as GetReward: the timer restarts now and the starting bonus is
            // cleared, so the next count starts from 0.
            _openHangUp = true;
            _lastTime = GameTimeUtil.GetCurrentDateTime();
            _showUI = false;
            _firstTimeGold = 0;
            Messenger.Broadcast("MN_ShowHangUpUI", false);
            SaveData();
        }

        private float delta;
        private float _percentage = 0.05f;          //记账本显示比例（多少钱时显示）

        public override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);
            // Both blocks share delta. When the first block shows the UI it resets delta, and the
            // second block starts counting in the same frame, then rechecks every 2 seconds.
            if (!_showUI)
            {
                delta += deltaTime;
                if (delta >= 1)
                {
                    delta = 0;
                    if (CheckOfflineValue())
                    {
                        _preCount = GetHangUpCount();
                        _showUI = true;
                        Messenger.Broadcast("MN_ShowHangUpUI", true);
                    }
                }
            }

            if (_showUI)
            {
                delta += deltaTime;
                if (delta >= 2)
                {
                    delta = 0;
                    // Rebroadcasts only when the value changed, which happens as new time blocks
                    // accrue or the cap or rate changes.
                    if (_preCount != GetHangUpCount())
                    {
                        _preCount = GetHangUpCount();
                        Messenger.Broadcast("MN_ShowHangUpUI", true);
                    }
                }
            }
        }
    }
}
