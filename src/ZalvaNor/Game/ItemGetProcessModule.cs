/*
 * Plays a scripted sequence after a merchandise or decoration purchase. Each purchase message
 * clears the old list and builds a new one. The list holds a common start step that hides the UI,
 * pauses NPCs other than the shopkeeper and disables input. Then come the purchase-specific steps,
 * then a common end step that restores everything 0.08 s later. MoveNext runs steps in order and
 * chains those flagged immediatelyMoveNext. Any other step waits until something calls MoveNext: a
 * 2-second SuperInvoke, the "MN_ShopKeeperSeated" message, a positive waitingToMoveNext timer in
 * OnUpdate, or an outside caller. Running past the last step clears the list.
 */
using System.Collections.Generic;
using ConfigToolGenerator;
using JacobGames.SuperInvoke;
using UnityEngine;
using Game.Framework;

namespace ZalvaNor.Game
{
    public class ItemGetProcessModule : GameModuleBase
    {
        /// <summary>
        /// Records which kind of purchase started the current sequence.
        /// </summary>
        public ItemEnum itemEnum;
        public int itemId;
        /// <summary>
        /// Ordered steps of the current sequence; null entries are skipped by MoveNext.
        /// </summary>
        private List<GetProcessAction> _processList = new List<GetProcessAction>();
        public const string SHOW_ANIM_PATH = "Anim/city_wujian.controller";
        public const string STAR_FX_PATH = "MainScene/Fx/FX_ty_cityglow.prefab";

        /// <summary>
        /// Prefab cached by LoadStarFx on first use, shared by every star effect clone.
        /// </summary>
        GameObject starFx;

        int _currentProcessId = 0;
        /// <summary>
        /// Index of the step the next MoveNext runs; -1 means the list is exhausted and the next
        /// MoveNext calls Finish.
        /// </summary>
        int _nextProcessId = 0;

        private ConfigToolGenerator.Item _item;
        private ConfigToolGenerator.Decoration _decoration;

        /// <summary>
        /// Set by a seat-wait step when the shopkeeper is not seated, so OnShopKeeperSeated knows
        /// to advance.
        /// </summary>
        private bool _waitShopKeeperSeated = false;
        /// <summary>
        /// True from the moment the start step is added until the delayed end step runs.
        /// </summary>
        public bool OnAnimation = false;

        public override void Init()
        {
            base.Init();

            Messenger.AddListener<int>("MN_Decoration_Buy", OnBuyDecoration);
            Messenger.AddListener<int>("MN_Merchandise_ItemBuy", OnBuyMerchandise);
            Messenger.AddListener("MN_ShopKeeperSeated", OnShopKeeperSeated);
        }

        /// <summary>
        /// Does not reset the step indexes; both purchase handlers set them to 0 after rebuilding
        /// the list.
        /// </summary>
        private void Clear()
        {
            _item = null;
            _decoration = null;
            _processList.Clear();
        }

        public bool IsInProcess()
        {
            // True from a purchase until Finish clears the list. The end step's restore runs 0.08
            // s later, so this turns false slightly before OnAnimation does.
            return _processList.Count > 0;
        }

        #region 购买入口
        /// <summary>
        /// 购买物品使用
        /// </summary>
        /// <param name="id"></param>
        private void OnBuyMerchandise(int id)
        {
            // A new purchase discards any unfinished sequence before building its own.
            Clear();
            itemEnum = ItemEnum.Merchandise;
            itemId = id;
            _item = Singleton<MetaDataManager>.instance.Item_Map[itemId];

            // The end step must be added last, because it is flagged to advance immediately and
            // that final advance reaches Finish.
            AddCommonStart();
            AddProcessByItem();
            AddCommonEnd();

            _currentProcessId = 0;
            _nextProcessId = 0;
            // Runs synchronously through the start step and every following immediatelyMoveNext
            // step, stopping at the first step that waits.
            MoveNext();
        }

        /// <summary>
        /// 购买装饰品使用
        /// </summary>
        /// <param name="id"></param>
        private void OnBuyDecoration(int id)
        {
            Clear();
            itemEnum = ItemEnum.Decoration;
            itemId = id;
            _decoration = Singleton<MetaDataManager>.instance.Decoration_Map[itemId];

            AddCommonStart();
            AddProcessByDecoration();
            AddCommonEnd();

            _currentProcessId = 0;
            _nextProcessId = 0;
            MoveNext();
        }
        #endregion

        #region 流程配置
        private void AddCommonStart()
        {
            OnAnimation = true;
            _processList.Add(new GetProcessAction()
            {
                immediatelyMoveNext = true,
                action = () =>
                {
                    Messenger.Broadcast("MN_Hide_AllUI", true);
                    _waitShopKeeperSeated = false;
                    #region 暂停所有顾客AI
                    DialogueModule dialogueModule = Game.Instance.GetModule<DialogueModule>();
                    if(dialogueModule != null)
                    {
                        dialogueModule.SetUpdatePauseState(true);
                    }

                    NPCModule npcModule = Game.Instance.GetModule<NPCModule>();
                    // The shopkeeper is left out of the pause so it can perform the purchase
                    // animation steps.
                    npcModule.PauseAllNPC(NPCPauseType.PAUSE_AND_HIDE,new List<string>(){npcModule.ShopKeeper.uid});
                    #endregion
                    // Input stays off until the end step re-enables it.
                    HedgehogTeam.EasyTouch.EasyTouch.SetEnabled(false);
                }
            });
        }
        private void AddCommonEnd()
        {
            _processList.Add(new GetProcessAction()
            {
                immediatelyMoveNext = true,
                action = () =>
                {
                    //结束
                    SuperInvoke.Run(() =>
                    {
                        if (this != null)
                        {
                            Debug.Log("流程结束");
                            Messenger.Broadcast("MN_Hide_AllUI", false);

                            DialogueModule dialogueModule = Game.Instance.GetModule<DialogueModule>();
                            if (dialogueModule != null)
                            {
                                dialogueModule.SetUpdatePauseState(false);
                            }

                            Game.Instance.GetModule<NPCModule>().ResumeAllNPC();

                            Game.Instance.GetModule<MerchandiseModule>().DestroyStarFx();
                            Game.Instance.GetModule<DecorationsModule>().DestroyStarFx();
                            HedgehogTeam.EasyTouch.EasyTouch.SetEnabled(true);
                            OnAnimation = false;
                        }
                    }, 0.08f);
                }
            });
        }

        /// <summary>
        /// 根据Decoration配置添加流程
        /// </summary>
        private void AddProcessByDecoration()
        {
            if (_decoration == null)
            {
                return;
            }

            // A nonzero ActType gives a shopkeeper restocking animation step without
            // immediatelyMoveNext, so the sequence waits here for an outside MoveNext.
            if (_decoration.ActType != 0)
            {
                //老板上货
                _processList.Add(new GetProcessAction()
                {
                    action = () =>
                    {
                        #region Decoration上货
                        NPCModule npcModule = Game.Instance.GetModule<NPCModule>();
                        npcModule.ShopKeeper.PlayBuyDecorationAnim(_decoration.Id);
                        #endregion
                    }
                });
            }
            else
            {
                //展示
                _processList.Add(new GetProcessAction()
                {
                    action = () =>
                    {
                        #region Decoration解锁
                        DecorationsModule decorationsModule = Game.Instance.GetModule<DecorationsModule>();
                        // After the decoration is placed, this spawns a star effect on it, plays
                        // its buy animation and advances 2 s later. When no scene decoration is
                        // found, this step never advances by itself.
                        decorationsModule.UseDecoration(_decoration.Id, () =>
                        {
                            SceneDecoration sceneDecoration = Game.Instance.GetModule<DecorationsModule>().GetSceneDecoration(_decoration.Id);
                            if(sceneDecoration != null)
                            {
                                GameObject starFxClone = Game.Instance.GetModule<ItemGetProcessModule>().LoadStarFx(sceneDecoration.transform);
                                // UnlockFxParam[0] and [1] scale the effect on x and y; with fewer
                                // than two values the prefab scale stays.
                                if (_decoration.UnlockFxParam.Count >= 2)
                                {
                                    starFxClone.transform.localScale = new Vector3(_decoration.UnlockFxParam[0], _decoration.UnlockFxParam[1], 1);
                                }
                                sceneDecoration.PlayBuyAnim();
                                sceneDecoration.SetStarFx(starFxClone);
                                SuperInvoke.Run(2, () =>
                                {
                                    MoveNext();
                                });
                            }
                           
                        });
                        #endregion
                    }
                });
            }

            //对话
            if (_decoration.Dialog > 0)
            {
                // The dialogue step does not advance by itself; the sequence waits for a MoveNext
                // from outside.
                _processList.Add(new GetProcessAction()
                {
                    action = () =>
                    {
                        Messenger.Broadcast("MN_Tutorial_FinishPlayBuyAnimation");
                        ShowDialogue(_decoration.Dialog, _decoration.DialogNPC, true, _decoration.Id);
                    }
                });
            }

            //等老板回到接待区
            GetProcessAction waitSeatedAction = new GetProcessAction();
            // This step edits its own flag: if the shopkeeper is already seated it sets
            // immediatelyMoveNext, so MoveNext continues right after invoking it. Otherwise it
            // arms _waitShopKeeperSeated and waits for "MN_ShopKeeperSeated". The flag stays true
            // until the next start step resets it.
            waitSeatedAction.action = () =>
            {
                if (Game.Instance.GetModule<NPCModule>().ShopKeeper.IsSeated())
                {
                    waitSeatedAction.immediatelyMoveNext = true;
                }
                else
                {
                    _waitShopKeeperSeated = true;
                }
            };
            _processList.Add(waitSeatedAction);

            // Added only for positive Clout. It advances at once and schedules only the balance
            // animation at the decoration's screen position.
            if (_decoration.Clout > 0)
            {
                _processList.Add(new GetProcessAction()
                {
                    immediatelyMoveNext = true,
                    action = () =>
                    {
                        if (this != null)
                        {
                            DecorationsModule decorationsModule = Game.Instance.GetModule<DecorationsModule>();
                            if (decorationsModule != null)
                            {
                                var decoration = decorationsModule.GetSceneDecoration(_decoration.Id);
                                if (decoration)
                                {
                                    // Converts the object's world position to screen space so the
                                    // balance animation starts over it.
                                    Vector2 sPos = Game.Instance.MainCamera.WorldToScreenPoint(decoration.gameObject.transform.position);
                                    AddToClout(_decoration.Clout, sPos);
                                }
                            }
                        }
                    }
                });
            }
        }   

        /// <summary>
        /// 根据Item配置添加流程
        /// </summary>
        private void AddProcessByItem()
        {
            #region 商品解锁
            if(_item == null)
            {
                return;
            }

            // As with decorations, a nonzero ActType gives a shopkeeper animation step that waits
            // for an outside MoveNext.
            if (_item.ActType != 0)
            {
                //老板上货
                _processList.Add(new GetProcessAction()
                {
                    action = () =>
                    {
                        NPCModule npcModule = Game.Instance.GetModule<NPCModule>();
                        npcModule.ShopKeeper.PlayBuyItemAnim(_item.Id);
                    }
                });
            }
            else
            {
                //展示
                _processList.Add(new GetProcessAction()
                {
                    action = () =>
                    {
                        MerchandiseModule merchandiseModule = Game.Instance.GetModule<MerchandiseModule>();
                        // Same display pattern as decorations: star effect, buy animation, then
                        // MoveNext after 2 s. If the rack instance is missing, the step waits.
                        merchandiseModule.AddNewMerchandiseToRack(_item.Id, () =>
                        {
                            RackMerchandise rackMerchandise = Game.Instance.GetModule<MerchandiseModule>().GetMerchandiseInst(_item.Id);
                            if (rackMerchandise != null)
                            {
                                GameObject starFxClone = Game.Instance.GetModule<ItemGetProcessModule>().LoadStarFx(rackMerchandise.transform);
                                if (_item.UnlockFxParam.Count >= 2)
                                {
                                    starFxClone.transform.localScale = new Vector3(_item.UnlockFxParam[0], _item.UnlockFxParam[1], 1);
                                }
                                rackMerchandise.PlayBuyAnim();
                                rackMerchandise.SetStarFx(starFxClone);
                                SuperInvoke.Run(2, () =>
                                {
                                    MoveNext();
                                });
                            }
                           
                        });
                    }
                });
            }

            //对话
            if (_item.Dialog > 0)
            {
                _processList.Add(new GetProcessAction()
                {
                    action = () =>
                    {
                        Messenger.Broadcast("MN_Tutorial_FinishPlayBuyAnimation");
                        ShowDialogue(_item.Dialog, _item.DialogNPC, false, _item.Id);
                    }
                });
            }

            //等老板回到接待区
            GetProcessAction waitSeatedAction = new GetProcessAction();
            waitSeatedAction.action = () =>
            {
                if (Game.Instance.GetModule<NPCModule>().ShopKeeper.IsSeated())
                {
                    waitSeatedAction.immediatelyMoveNext = true;
                }
                else
                {
                    _waitShopKeeperSeated = true;
                }
            };
            _processList.Add(waitSeatedAction);

            if (_item.Clout > 0)
            {
                _processList.Add(new GetProcessAction()
                {
                    immediatelyMoveNext = true,
                    action = () =>
                    {
                        MerchandiseModule merchandiseModule = Game.Instance.GetModule<MerchandiseModule>();
                        if (merchandiseModule != null)
                        {
                            var merchandise = merchandiseModule.GetMerchandiseInst(_item.Id);
                            if(merchandise)
                            {
                                Vector2 sPos = Game.Instance.MainCamera.WorldToScreenPoint(merchandise.gameObject.transform.position);
                                AddToClout(_item.Clout, sPos);
                            }
                        }
                    }
                });
            }

            // A last item-only step before the common end step; it calls
            // CreateAddMerchandiseRemind with false and advances at once.
            _processList.Add(new GetProcessAction()
            {
                immediatelyMoveNext = true,
                action = () =>
                {
                    Game.Instance.GetModule<MerchandiseModule>().CreateAddMerchandiseRemind(false);
                }
            });
            #endregion
        }
        #endregion

        private void ShowDialogue(int id, List<int> npcList,bool isDecoration,int itemId)
        {
            if(this != null)
            {
                Game.Instance.GetModule<DialogueModule>().OnChatUIShowDialogue(npcList, id, isDecoration, itemId);
            }
        }
        private void AddToClout(int count, Vector2 screenPos)
        {
            // A count of 0 or less does nothing; otherwise the eCT_Dentiment balance animation
            // plays 0.3 s later at screenPos.
            if(count > 0)
            {
                JacobGames.SuperInvoke.SuperInvoke.Run(() =>
                {
                    if(this != null)
                    {
                        Game.Instance.GetModule<BalanceModule>().ShowBalanceAnimation(BalanceModule.ECurrencyType.eCT_Dentiment, screenPos);
                    }
                }, 0.3f);
            }
        }

        #region 状态流程
        private void OnShopKeeperSeated()
        {
            // Advances only while a seat-wait step is armed; otherwise the message does nothing
            // here.
            if (_waitShopKeeperSeated)
            {
                MoveNext();
            }
        }
        public void MoveNext()
        {
            // Trace for 3 steps: next 0 runs step 0 and sets next to 1; next 1 runs step 1 and
            // sets next to 2; next 2 runs step 2 and sets next to -1; the following call reaches
            // Finish and clears the list.
            if (_nextProcessId < 0)
            {
                //结束
                Finish();
            }
            else
            {
                // 防止在中间位置Add null
                if (_nextProcessId >= 0 && _processList.Count > _nextProcessId)
                {
                    var currentAction = _nextProcessId;
                    if (_processList[currentAction] == null)
                    {
                        var found = false;
                        // Scans forward from a null entry to the first real step; if every
                        // remaining entry is null, the sequence ends through the -1 branch.
                        for (int i = currentAction; i < _processList.Count; i++)
                        {
                            var item = _processList[i];
                            if (item != null)
                            {
                                currentAction = i;
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            _nextProcessId = -1;
                            MoveNext();
                            return;
                        }
                    }
                    
                    // Points next past the step about to run, or to -1 when it is the last one.
                    // This is set before the action runs, so an action that itself calls MoveNext
                    // continues from the right place.
                    if (_processList[currentAction] != null)
                    {
                        if (_processList.Count > currentAction + 1)
                        {
                            _nextProcessId = currentAction + 1;
                        }
                        else
                        {
                            _nextProcessId = -1;
                        }
                    }

                    _currentProcessId = currentAction;

                    _processList[currentAction].action?.Invoke();
                    // Read after the action runs, so a flag the action sets on itself, as the
                    // seat-wait step does, takes effect immediately.
                    if (_processList[currentAction].immediatelyMoveNext)
                    {
                        MoveNext();
                    }
                }
            }
        }

        public override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);
            // Only a step with a positive waitingToMoveNext advances on time. The default of -1
            // disables the timer, and timeCount resets after each timed advance.
            if(_processList.Count > 0 && _processList[_currentProcessId] != null)
            {
                var afterTime = _processList[_currentProcessId].waitingToMoveNext;
                if (afterTime > 0)
                {
                    timeCount += deltaTime;
                    if (timeCount > afterTime)
                    {
                        timeCount = 0f;
                        MoveNext();
                    }
                }
            }
        }
        float timeCount = 0;

        private void Finish()
        {
            Clear();
        }

        public GameObject LoadStarFx(Transform trans)
        {
            // Loaded synchronously once; each call then instantiates a new clone parented under
            // trans.
            if (starFx == null)
            {
                starFx = AssetLoaderUtil.LoadAsset<GameObject>(STAR_FX_PATH);
            }
            return GameObject.Instantiate(starFx, trans);
        }
        #endregion
    }
}
