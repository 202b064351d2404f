/*
 * Runs the on-screen side of a tutorial step. It dims the screen and lifts the step's target UI or
 * scene objects above the mask, by cloning them or by moving the real UI object. It places the
 * hand, arrows and dialog, and advances by broadcasting MN_TUTORIAL_NEXTSTEP or calling
 * TutorialModule.NextTutorial when the step's finish condition is met. OnLoadStep stores the step,
 * OnEnable subscribes to messages and taps, and UpdateStepInfo starts coroutines that build
 * highlights and register per-frame delegates. LateUpdate runs those delegates so copies follow
 * their originals, and ClearUpdate, ClearOnStart, ClearMask and Clear undo or discard the per-step
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DebugUtils;
using DG.Tweening;
using HedgehogTeam.EasyTouch;
using JacobGames.SuperInvoke;
using Ohayoo.Merge.Tutorial.Data;
using Ohayoo.RDCenter.uGUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZalvaNor;
using ZalvaNor.Game;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Ohayoo.Merge.Tutorial
{

    /// <summary>
    /// Scene component whose public fields are wired in the inspector. Most per-step state is held
    /// in private fields and delegates that the step-building methods fill and the Clear* methods
    /// empty.
    /// </summary>
    public class TutorialView : MonoBehaviour
    {
        /// <summary>
        /// 屏幕画布
        /// </summary>
        public RectTransform CanvasTransform;

        /// <summary>
        /// 屏幕透明挡板
        /// </summary>
        public GameObject BlackImage;
        /// <summary>
        /// Turned on by TutorialViewOnEnable and turned off by CreateSpriteMask when the current
        /// step is not locked.
        /// </summary>
        public GameObject BlockImage;

        /// <summary>
        /// UI跳过按钮
        /// </summary>
        public Button SkipBtn;

        public GameObject top_img;
        public GameObject bottom_img;

        private GameObject m_btn;

        public Animation m_anim;

        /// <summary>
        /// Multicast delegate run in LateUpdate. ShowSceneObj appends one handler per scene clone,
        /// and each handler copies the original's world position onto its clone. ClearUpdate and
        /// ClearMask set it to null.
        /// </summary>
        private Action UpdateScenePos;

        /// <summary>
        /// Multicast delegate that CreateImageMask, CreateSpriteMask and HandAnim append to, so
        /// several highlights can track at once. The finish-condition handlers set it to null to
        /// stop tracking before the step advances.
        /// </summary>
        private Action UpdateTutorialPos;
        /// <summary>
        /// Holds a single handler that DelayShowArrows replaces for every arrow, so only the most
        /// recently created arrow keeps following its target. LateUpdate feeds it the screen point
        /// returned by UpdateScreenPos.
        /// </summary>
        private Action<Vector3> UpdateArrowPos;

        /// <summary>
        /// LateUpdate calls this only when UpdateScreenPos is also set, passing the same screen
        /// point that the arrow receives.
        /// </summary>
        private Action<Vector3> UpdateHandPos;

        /// <summary>
        /// Returns the current screen position of the UI object that the latest arrow points at,
        /// with z forced to 0. It is evaluated again for the arrow and for the hand in every
        /// LateUpdate.
        /// </summary>
        private Func<Vector3> UpdateScreenPos;

        /// <summary>
        /// Appended by ShowHandle to keep the guide hand over its target. HideMask, ClearUpdate,
        /// ClearMask and every finish handler set it to null.
        /// </summary>
        private Action UpdateHandlePos;

        /// <summary>
        /// Appended by DelayShowUnlockObj and by the display-only branch of CreateImageMask. Each
        /// handler copies an original UI object's screen position and scale onto its inert copy.
        /// </summary>
        private Action UpdateUnLock;

        /// <summary>
        /// Read by OnLoadStep to decide whether the skip button is shown for the step.
        /// </summary>
        public bool isShowSkip;

        /// <summary>
        /// Set by SkipBtnClick and cleared by HideAsync.
        /// </summary>
        public bool isClickSkip;

        // 不能连续点击框框
        private bool canClickBtn = true;

        //阻挡遮罩材质球
        public Material maskMaterial;

        private DebugHelper _D = ADebug.DebugCreater("TUTORIAL");

        /// <summary>
        /// SpriteItem模拟按钮列表
        /// </summary>
        private Dictionary<string, GameObject> sceneTapTargets = new Dictionary<string, GameObject>();

        private EasyTouch easyTouch;

        /// <summary>
        /// Hand objects that HandAnim can reuse instead of instantiating HandPrefab again.
        /// TutorialViewOnEnable returns every entry of m_hands to this queue.
        /// </summary>
        private Queue<GameObject> handsPool = new Queue<GameObject>();

        /// <summary>
        /// Hands handed out since the last TutorialViewOnEnable. ClearMask kills their tweens and
        /// deactivates them but keeps them in the list.
        /// </summary>
        private List<GameObject> m_hands = new List<GameObject>();

        public int listcount = 0;

        /// <summary>
        /// Gates OnClickBg and OnDialogNextClick. UpdateStepInfo sets it to false and turns it back
        /// on after a delay, so early taps on a new step are ignored.
        /// </summary>
        public bool EnableClick = false;

        private string taskObjName = "00";

        /// <summary>
        /// Current step, or null once Clear has run. Most handlers return early or do nothing when
        /// it is null.
        /// </summary>
        public OTutorialSteps _stepData;

        /// <summary>
        /// 场景遮罩画布层
        /// </summary>
        public CanvasGroup CanvasGroup;

        /// <summary>
        /// UI遮罩画布层
        /// </summary>
        public CanvasGroup canvasGroupMask;

        /// <summary>
        /// UI 引导摄像机，渲染UI相关内容
        /// </summary>
        public Camera TutorialCamera;

        /// <summary>
        /// 遮罩相机，渲染到RenderTexture中，永远保持，隐藏时物体禁用，其他物体设为Tutorial Layer
        /// </summary>
        public Camera MaskCamera;

        /// <summary>
        /// 触发相机
        /// </summary>
        public Camera TriggerCamera;

        /// <summary>
        /// Renders into tutorialDynamicTexture, which turoaiDynamic displays. ShowTutorialDynamic
        /// copies the target canvas camera's parameters onto it before enabling it.
        /// </summary>
        public Camera TutorialDynamicCamera;

        /// <summary>
        /// 引导背景根节点
        /// </summary>
        public Transform BgRoot;

        /// <summary>
        /// 引导图片遮罩根节点
        /// </summary>
        public Transform ImageRoot;

        /// <summary>
        /// 场景遮罩根节点
        /// </summary>
        public Transform SpriteRoot;

        /// <summary>
        /// 引导按钮根节点
        /// </summary>
        public Transform buttonRoot;

        /// <summary>
        /// 触发器根节点
        /// </summary>
        public Transform triggerRoot;

        /// <summary>
        /// 引导遮罩图片 Prefab
        /// </summary>
        public GameObject ImagePrefab;

        /// <summary>
        /// 场景遮罩 Prefab
        /// </summary>
        public GameObject SpritePrefab;

        /// <summary>
        /// 引导按钮 Prefab
        /// </summary>
        public GameObject buttonPrefab;

        /// <summary>
        /// 触发器 prefab
        /// </summary>
        public GameObject triggerPrefab;

        /// <summary>
        /// 引导遮罩
        /// </summary>
        public GameObject generalMaskPrefab;

        /// <summary>
        /// 元素遮罩
        /// </summary>
        public GameObject elementMaskPrefab;
        /// <summary>
        /// UI遮罩
        /// </summary>
        public Image DisplayMaskImage;

        /// <summary>
        /// Mask image used for UI targets, while DisplayMaskImage is used for scene targets.
        /// CreateImageMask and CreateSpriteMask each show one of the two and hide the other.
        /// </summary>
        public Image DisplayMaskImageForUI;

        /// <summary>
        /// Shows tutorialDynamicTexture. It is toggled together with TutorialDynamicCamera.
        /// </summary>
        public RawImage turoaiDynamic;

        /// <summary>
        /// 引导手模型
        /// </summary>
        public GameObject HandPrefab;

        /// <summary>
        /// 引导对话框
        /// </summary>
        public TutorialDialog DialogBox;

        /// <summary>
        /// 箭头 Prefab
        /// </summary>
        public GameObject CellArrowPrefab;

        public Text SkipBtnText;

        public Text[] NextBtnText;

        public Text[] GeneralNameText;

        /// <summary>
        /// Guide hand inside the canvas. ShowHandle places it over a target, and HideMask,
        /// ClearMask and ClearOnStart hide it.
        /// </summary>
        public GameObject Handle;


        /// <summary>
        /// Shown by ShowHandle instead of the hand image when the step's hand data names no sprite.
        /// </summary>
        public GameObject arrow;
        /// <summary>
        /// Animator on the "hand" child of the hand most recently taken by HandAnim. Each HandAnim
        /// call overwrites it.
        /// </summary>
        [NonSerialized]
        public Animator HandAnimator;

        public Sprite handle;

        /// <summary>
        /// Atlas path that ShowHandle passes to SetItemIcon.SetIconAsync together with the hand
        /// sprite name.
        /// </summary>
        private string atlasPath = "ABAsset/UI/Atlas/TutorialPanel.spriteatlas";

        public OTutorialSteps StepData
        {
            get { return _stepData; }
        }


        /// <summary>
        /// Half-resolution temporary texture that MaskCamera renders into and the DisplayMaskImage
        /// material samples. It is released when the screen size changes and in OnDestroy.
        /// </summary>
        private RenderTexture renderTexture;


        private RenderTexture tutorialDynamicTexture;

        /// <summary>
        /// Screen size when the render textures were last allocated. UpdateRenderTexture compares
        /// it with Screen.width and Screen.height to detect a resize.
        /// </summary>
        private Vector2Int preScreenResolution;

        /// <summary>
        /// EasyTouch 2D pickable layer saved by UpdateStepInfo. ResetEasyTouch restores EasyTouch
        /// only when this value is nonzero, so it does nothing before the first UpdateStepInfo.
        /// </summary>
        private LayerMask preLayerMask;

        /// <summary>
        /// These two flags hold EasyTouch's UI detection and uGUI compatibility settings as they
        /// were before the step changed them. ResetEasyTouch writes both back.
        /// </summary>
        private bool preEasyTouchEnableUI;

        private bool preEasyTouchEnableUGUI;


        private ETutorialAvatarPos _pos = ETutorialAvatarPos.AP_Hide;

        /// <summary>
        /// Arrow instances created by DelayShowArrows, including hidden zero-scale ones. ClearMask
        /// destroys them immediately and empties the list.
        /// </summary>
        private List<GameObject> _arrowObjs;

        /// <summary>
        /// The temp button most recently created by CreateImageMask. Finish handlers remove its
        /// listeners so a late click cannot advance the tutorial a second time.
        /// </summary>
        private Button listeningTempBtn;

        /// <summary>
        /// Scans Camera.allCameras in order and returns the first camera whose culling mask has the
        /// layer's bit set, or null when none has it. For layer 5 the test is cullingMask &amp; 32.
        /// </summary>
        public Camera GetCamOfLayerMask(int layer)
        {
            Camera[] cams = Camera.allCameras;
            for (int i = 0; i < cams.Length; i++)
            {
                if ((cams[i].cullingMask & (1 << layer)) != 0)
                {
                    return cams[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Picks a camera by the object's layer only, so an object on a layer seen by several
        /// cameras resolves to the first one found.
        /// </summary>
        public Camera GetCamOfGameObject(GameObject obj)
        {
            return GetCamOfLayerMask(obj.layer);
        }

        /// <summary>
        /// Entry point for a new step. It shows or hides the skip button from isShowSkip, stores
        /// the step, re-enables box clicks and, when the step has a dialog with showDialog set,
        /// schedules the dialog after dialog.delay seconds.
        /// </summary>
        public void OnLoadStep(OTutorialSteps stepData)
        {
            ADebug.Log("Tutorial", " tuitorial view OnLoadStep {0} {1}", stepData.step_name, stepData.step_des);
            if (Handle)
                Handle.gameObject.SetActive(false);
            if (isShowSkip)
            {
                this.SkipBtn.gameObject.SetActive(true);
            }
            else
            {
                this.SkipBtn.gameObject.SetActive(false);
            }

            _stepData = stepData;
            if (_stepData != null && _stepData.dialog != null)
                _pos = _stepData.dialog.avatar_pos;

            canClickBtn = true;
            // A step without a dialog hides the dialog box and schedules nothing further here.
            if (_stepData.dialog == null)
            {
                DialogBox.gameObject.SetActive(false);
                return;
            }

            _D.Log(_stepData.dialog.GetText());
            if (_stepData.dialog.showDialog)
            {
                // The delayed job re-checks that the view still exists and that the step still has
                // a visible dialog, because the step may be cleared or the view destroyed before
                // the delay elapses.
                var job = SuperInvoke.Run(() =>
                {
                    if (this && _stepData != null && _stepData.dialog != null && _stepData.dialog.showDialog)
                    {
                        if (DisplayMaskImage && DisplayMaskImageForUI)
                        {
                            // The UI mask is only switched on here when neither mask is already
                            // active. Its alpha comes from the step's mask_transparent.
                            if (!DisplayMaskImage.gameObject.activeSelf
                                && !DisplayMaskImageForUI.gameObject.activeSelf)
                            {
                                Color c = DisplayMaskImageForUI.color;
                                c.a = _stepData.mask_transparent;
                                DisplayMaskImageForUI.color = c;
                                DisplayMaskImageForUI.gameObject.SetActive(true);
                            }
                        }

                        if (DialogBox)
                        {
                            DialogBox.gameObject.SetActive(true);
                            // The second argument is true only for steps that finish by clicking
                            // the dialog.
                            DialogBox.ShowDialog(_stepData.dialog, _stepData.finish_type == ETutorialStepFinishType.TS_DialogClick);
                        }
                    }

                }, _stepData.dialog.delay);
                // The job is stored in the tutorial module's superInvoke_Job list as well as being
                // run.
                ZalvaNor.Game.Game.Instance.GetModule<TutorialModule>().superInvoke_Job.Add(job);
            }
        }

        /// <summary>
        /// All finish handlers follow one pattern: act only when the current step's finish_type
        /// matches, stop hand and highlight tracking, strip the temp button's listeners so a click
        /// cannot fire again, then broadcast MN_TUTORIAL_NEXTSTEP.
        /// </summary>
        private void OnManuallyAddCustom(int arg1)
        {
            if (_stepData != null && _stepData.finish_type == ETutorialStepFinishType.TS_NPC_Manually)
            {
                UpdateTutorialPos = null;
                UpdateHandlePos = null;
                if (listeningTempBtn)
                {
                    listeningTempBtn.onClick.RemoveAllListeners();
                }
                Messenger.Broadcast(MessageName.MN_TUTORIAL_NEXTSTEP);
            }
        }

        /// <summary>
        /// Reacts to a created NPC on TS_NPC_Enter steps by stopping tracking and disarming the
        /// temp button. It does not advance the step.
        /// </summary>
        private void OnNPCEnter(ZalvaNor.Game.NPCBase nPCBase)
        {
            if (_stepData != null && nPCBase != null && _stepData.finish_type == ETutorialStepFinishType.TS_NPC_Enter)
            {

                UpdateTutorialPos = null;
                UpdateHandlePos = null;
                if (listeningTempBtn)
                {
                    listeningTempBtn.onClick.RemoveAllListeners();
                }
            }
        }

        /// <summary>
        /// Runs after every Update, so targets moved this frame are followed in the same frame. The
        /// delegate order is tutorial highlights, arrow, hand, unlocked copies, scene clones and
        /// hand handle, and the render textures are checked last.
        /// </summary>
        void LateUpdate()
        {
            if (UpdateTutorialPos != null)
            {
                UpdateTutorialPos();
            }
            if (UpdateScreenPos != null && UpdateArrowPos != null)
            {
                UpdateArrowPos(UpdateScreenPos());
            }
            if (UpdateHandPos != null && UpdateScreenPos != null)
            {
                UpdateHandPos(UpdateScreenPos());
            }
            if (UpdateUnLock != null)
            {
                UpdateUnLock();
            }
            if (UpdateScenePos != null)
            {
                UpdateScenePos();
            }
            if (UpdateHandlePos != null)
            {
                UpdateHandlePos();
            }

            // Checks the render-texture size every frame, which also allocates the textures on the
            // first frame.
            UpdateRenderTexture();
        }

        /// <summary>
        /// Reallocates both temporary textures at half the screen size when none exists yet or the
        /// resolution changed, then rebinds them to the cameras and to their images. For 1920x1080
        /// both textures become 960x540.
        /// </summary>
        private void UpdateRenderTexture()
        {
            if (renderTexture == null || preScreenResolution.x != Screen.width || preScreenResolution.y != Screen.height)
            {
                if (renderTexture != null)
                    RenderTexture.ReleaseTemporary(renderTexture);

                if (tutorialDynamicTexture != null)
                    RenderTexture.ReleaseTemporary(tutorialDynamicTexture);

                preScreenResolution = new Vector2Int(Screen.width, Screen.height);

                // Vector2Int division is integer division, so an odd width such as 1081 gives 540.
                var size = preScreenResolution / 2;

                renderTexture = RenderTexture.GetTemporary(size.x, size.y);
                tutorialDynamicTexture = RenderTexture.GetTemporary(size.x, size.y);

                MaskCamera.targetTexture = renderTexture;
                DisplayMaskImage.material.SetTexture("_MainTex", renderTexture);

                TutorialDynamicCamera.targetTexture = tutorialDynamicTexture;
                turoaiDynamic.texture = tutorialDynamicTexture;
            }
        }

        /// <summary>
        /// Does nothing when no step is loaded, so OnLoadStep must run before the object is enabled
        /// for the step's visuals and message subscriptions to take effect.
        /// </summary>
        private void OnEnable()
        {

            if (_stepData == null)
                return;

            // Broadcasting true asks listeners to lock the scene camera while the tutorial overlay
            // is up.
            Messenger.Broadcast(MessageName.MN_TUTORIAL_LOCKCAMERA, true);//锁定场景操作

            TutorialViewOnEnable();


            EasyTouch.On_SimpleTap += OnSimpleTap;

            // Matches the trigger and mask cameras' orthographic size to Camera.main, so scene
            // clones line up at the same zoom.
            var mc = Camera.main;
            TriggerCamera.orthographicSize = mc.orthographicSize;
            MaskCamera.orthographicSize = mc.orthographicSize;

            Messenger.AddListener<ZalvaNor.Game.NPCBase>("MN_NPCCreated", OnNPCEnter);
            Messenger.AddListener<int>("MN_ManuallyAddCustom", OnManuallyAddCustom);
            Messenger.AddListener<NPCBase>("MN_NPC_LeaveScene", OnNPCLeave);
            Messenger.AddListener("MN_DialogueClose", OnDialogueClose);
            Messenger.AddListener("MN_Tutorial_FinishPlayBuyAnimation", OnPlayBuyAnimation);
            Messenger.AddListener<NPCBase>(MessageName.MN_Tutorial_NPCBuy, OnNPCBuy);
            Messenger.AddListener("MN_Tutorial_UIReturn", TutorialUIReturn);
        }

        /// <summary>
        /// Finish handler for TS_UI_Return steps.
        /// </summary>
        private void TutorialUIReturn()
        {
            if (_stepData != null && _stepData.finish_type == ETutorialStepFinishType.TS_UI_Return)
            {
                UpdateTutorialPos = null;
                UpdateHandlePos = null;
                if (listeningTempBtn)
                {
                    listeningTempBtn.onClick.RemoveAllListeners();
                }
                Messenger.Broadcast(MessageName.MN_TUTORIAL_NEXTSTEP);

            }
        }

        /// <summary>
        /// On TS_NPC_Buy steps, advances when the buying NPC's name equals waiteNPCShowBuy. When
        /// that field is empty, any buy advances, including one reported with a null NPC.
        /// </summary>
        private void OnNPCBuy(NPCBase nPCBase)
        {
            if (_stepData != null && _stepData.finish_type == ETutorialStepFinishType.TS_NPC_Buy)
            {
                if (!string.IsNullOrEmpty(_stepData.waiteNPCShowBuy))
                {
                    if (nPCBase != null && nPCBase.name == _stepData.waiteNPCShowBuy)
                    {
                        UpdateTutorialPos = null;
                        UpdateHandlePos = null;
                        if (listeningTempBtn)
                        {
                            listeningTempBtn.onClick.RemoveAllListeners();
                        }
                        Messenger.Broadcast(MessageName.MN_TUTORIAL_NEXTSTEP);

                    }
                }
                else
                {
                    UpdateTutorialPos = null;
                    UpdateHandlePos = null;
                    if (listeningTempBtn)
                    {
                        listeningTempBtn.onClick.RemoveAllListeners();

                    }
                    Messenger.Broadcast(MessageName.MN_TUTORIAL_NEXTSTEP);

                }

            }


        }

        /// <summary>
        /// Finish handler for TS_NPC_PlayBuyAnimation steps.
        /// </summary>
        private void OnPlayBuyAnimation()
        {
            if (_stepData != null && _stepData.finish_type == ETutorialStepFinishType.TS_NPC_PlayBuyAnimation)
            {

                UpdateTutorialPos = null;
                UpdateHandlePos = null;
                if (listeningTempBtn)
                {
                    listeningTempBtn.onClick.RemoveAllListeners();
                }
                Messenger.Broadcast(MessageName.MN_TUTORIAL_NEXTSTEP);
            }
        }

        /// <summary>
        /// Finish handler for TS_UI_DialogueClose steps.
        /// </summary>
        private void OnDialogueClose()
        {
            if (_stepData != null && _stepData.finish_type == ETutorialStepFinishType.TS_UI_DialogueClose)
            {

                UpdateTutorialPos = null;
                UpdateHandlePos = null;
                if (listeningTempBtn)
                {
                    listeningTempBtn.onClick.RemoveAllListeners();
                }
                Messenger.Broadcast(MessageName.MN_TUTORIAL_NEXTSTEP);
            }
        }

        /// <summary>
        /// Advances a TS_NPC_Disappear step only when the NPC leaving is the module's currentNPC,
        /// compared by instance ID. It clears sceneTapTargets first so taps on leftover clones are
        /// no longer forwarded.
        /// </summary>
        private void OnNPCLeave(NPCBase arg1)
        {
            TutorialModule tutorialModle = ZalvaNor.Game.Game.Instance.GetModule<TutorialModule>();
            if (_stepData != null && _stepData.finish_type == ETutorialStepFinishType.TS_NPC_Disappear
                && tutorialModle.currentNPC != null && arg1 != null
                && arg1.GetInstanceID() == tutorialModle.currentNPC.GetInstanceID())
            {
                sceneTapTargets.Clear();
                UpdateHandlePos = null;
                Messenger.Broadcast(MessageName.MN_TUTORIAL_NEXTSTEP);
            }
        }

        /// <summary>
        /// Forwards taps on scene clones to the real objects. The lookup uses the picked object's
        /// name, so a tap counts only when that name equals a registered clone name; Instantiate
        /// appends "(Clone)" to the root's name.
        /// </summary>
        private void OnSimpleTap(Gesture gesture)
        {
            //触控点击
            if (_stepData == null)
            {
                return;
            }

            switch (_stepData.finish_type)
            {
                // Disappear steps forward the tap with false and do not advance here; OnNPCLeave
                // advances once the NPC leaves.
                case ETutorialStepFinishType.TS_NPC_Disappear:
                    {
                        if (gesture.pickedObject != null && sceneTapTargets.ContainsKey(gesture.pickedObject.name))
                        {
                            ZalvaNor.Game.Game.Instance.OnSimpleTouch(sceneTapTargets[gesture.pickedObject.name], gesture.position, false);
                        }
                    }
                    break;
                // Every other finish type unlocks the current NPC, forwards the tap with true,
                // drops all tap targets and advances. Because sceneTapTargets is cleared, a second
                // tap finds nothing.
                default:
                    {
                        if (gesture.pickedObject != null && sceneTapTargets.ContainsKey(gesture.pickedObject.name))
                        {

                            TutorialModule tutorialModle = ZalvaNor.Game.Game.Instance.GetModule<TutorialModule>();
                            if (tutorialModle.currentNPC != null)
                            {
                                Messenger.Broadcast("MN_Tutorial_UnLockNPC", new List<NPCBase>()
                                {
                                    tutorialModle.currentNPC
                                });
                            }

                            ZalvaNor.Game.Game.Instance.OnSimpleTouch(sceneTapTargets[gesture.pickedObject.name], gesture.position, true);
                            sceneTapTargets.Clear();
                            UpdateHandlePos = null;
                            Messenger.Broadcast(MessageName.MN_TUTORIAL_NEXTSTEP);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Restores EasyTouch's picking layer and UI flags and removes MaskCamera, but only when
        /// UpdateStepInfo has saved a nonzero layer.
        /// </summary>
        private void ResetEasyTouch()
        {
            if (preLayerMask != 0)
            {
                EasyTouch.Set2DPickableLayer(preLayerMask);
                EasyTouch.RemoveCamera(MaskCamera);
                EasyTouch.SetEnableUIDetection(preEasyTouchEnableUI);
                EasyTouch.SetUICompatibily(preEasyTouchEnableUGUI);
            }
        }

        /// <summary>
        /// Returns every hand in use to the pool without deactivating it, then shows the black and
        /// block images and starts both canvas groups from alpha 0. After the step delay (0.3 s
        /// without step data) they fade to 1 over 0.5 s.
        /// </summary>
        public void TutorialViewOnEnable()
        {
            foreach (var go in m_hands)
            {
                handsPool.Enqueue(go);
            }
            m_hands.Clear();
            BlackImage.SetActive(true);
            BlockImage.SetActive(true);
            //渐显
            CanvasGroup.DOPause();
            CanvasGroup.alpha = 0f;

            canvasGroupMask.DOPause();
            canvasGroupMask.alpha = 0f;

            // Falls back to 0.3 seconds when there is no step data. The mask colour below, however,
            // reads _stepData without a check.
            LeanTween.delayedCall(_stepData != null ? _stepData.delay : 0.3f, () =>
            {
                // The fades run inside the delayed call, so pausing the tweens above only stops
                // fades that are already running.
                CanvasGroup.DOFade(1f, 0.5f);

                canvasGroupMask.DOFade(1f, 0.5f);
            });

            if (MaskCamera != null)
            {
                Color c = MaskCamera.backgroundColor;
                c.a = _stepData.mask_transparent;
                MaskCamera.backgroundColor = c;
            }
        }

        /// <summary>
        /// Builds the visuals of the loaded step. ClearUpdate runs first so delegates from the
        /// previous step are dropped and layers changed by ShowTutorialDynamic are restored before
        /// new ones are registered.
        /// </summary>
        public void UpdateStepInfo()
        {
            ClearUpdate();
            EnableClick = false;
            // Clicks re-enable after the step's delay when it has a dialog, otherwise after 0.3 s.
            LeanTween.delayedCall(_stepData.dialog != null ? _stepData.delay : 0.3f, () =>
            {
                EnableClick = true;
            });

            //遮罩显示逻辑
            canvasGroupMask.alpha = 1f;

            // Save EasyTouch's pick layer and its UI flags before narrowing picking to the Mask
            // layer. ResetEasyTouch restores them.
            preLayerMask = EasyTouch.Get2DPickableLayer();
            // Only colliders on the Mask layer remain pickable, which is the layer ShowSceneObj
            // gives to scene clones.
            EasyTouch.Set2DPickableLayer(1 << LayerMask.NameToLayer("Mask"));
            // MaskCamera is added so EasyTouch can pick the clones it renders.
            EasyTouch.AddCamera(MaskCamera, false);
            preEasyTouchEnableUI = EasyTouch.GetEnableUIDetection();
            preEasyTouchEnableUGUI = EasyTouch.GetUIComptability();
            // With uGUI compatibility off, EasyTouch no longer gives way to UI elements for the
            // rest of the step.
            EasyTouch.SetUICompatibily(false);

            // unLocked_obj must not be null; an empty list skips the unlock coroutine.
            if (_stepData.unLocked_obj.Count > 0)
            {
                StartCoroutine(DelayShowUnlockObj(_stepData.unLocked_obj));
            }

            // The dynamic view starts hidden and is shown again only by ShowTutorialDynamic.
            TutorialDynamicCamera.gameObject.SetActive(false);
            turoaiDynamic.gameObject.SetActive(false);

            if (_stepData.tutorialDynamic != null)
            {
                StartCoroutine(ShowTutorialDynamic());
            }

            /*箭头是否显示*/
            arrow.gameObject.SetActive(false);

            // Scene steps hand all remaining work, including arrows, to DelayShowScene and skip
            // the arrow handling below.
            if (_stepData.onSecene)
            {
                StartCoroutine(DelayShowScene());
                return;
            }

            /*箭头延迟显示*/
            if (_stepData.arrows != null && _stepData.arrows.Count > 0)
            {
                if (s_arrowPrefab == null)
                {
                    if (_stepData != null)
                    {
                        StartCoroutine(DelayShowArrows(_stepData.arrows, true));
                    }
                    else
                    {
                        ADebug.LogE("Tutorial", "Why  stepsData is null");
                    }
                    return;
                }

                StartCoroutine(DelayShowArrows(_stepData.arrows, true));
            }
            else
            {
                {
                    // Steps without arrows only dim the screen with the black image at
                    // mask_transparent.
                    Image image = BlackImage.GetComponent<Image>();
                    if (image != null)
                    {
                        image.color = new Color(0f, 0f, 0f, _stepData.mask_transparent);
                    }
                }
            }
        }

        /// <summary>
        /// When tutorialDynamic.move is set, the coroutine stops immediately because
        /// CreateImageMask moves the real object instead. Otherwise, after the delay, every item
        /// path that GameObject.Find resolves is moved onto the TutorialDynamic layer, and the
        /// dynamic camera copies the last found item's canvas camera, or Camera.main when none is
        /// found.
        /// </summary>
        private IEnumerator ShowTutorialDynamic()
        {
            if (_stepData.tutorialDynamic.move)
                yield break;

            yield return new WaitForSeconds(_stepData.tutorialDynamic.delay);
            if (_stepData.tutorialDynamic.item != null)
            {
                Camera cam = null;
                foreach (var itemPath in _stepData.tutorialDynamic.item)
                {
                    // GameObject.Find only returns active objects, so an inactive item path is
                    // skipped silently.
                    var obj = GameObject.Find(itemPath);

                    if (obj != null)
                    {
                        AddToPreLayer(obj.transform);

                        // A canvas with no world camera, such as a screen-space overlay canvas,
                        // leaves cam unchanged.
                        var t = obj.GetComponentInParent<Canvas>();
                        if (t != null)
                        {
                            cam = t.worldCamera;
                        }
                    }
                }

                if (cam == null)
                {
                    cam = Camera.main;
                }

                CopyCameraParam(cam, TutorialDynamicCamera);
                TutorialDynamicCamera.gameObject.SetActive(true);
                turoaiDynamic.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Records every object's original layer, children included, in preDynamicMap before
        /// moving it to TutorialDynamic. ClearUpdate uses that record to put the layers back.
        /// </summary>
        private void AddToPreLayer(Transform rt)
        {
            // The key is the object's layer index wrapped in a LayerMask; ClearUpdate casts it
            // back to int, so it is used as a layer number, not a bit mask.
            var k = (LayerMask)rt.gameObject.layer;
            if (!preDynamicMap.ContainsKey(k))
            {
                preDynamicMap.Add(k, new List<GameObject>());
            }

            preDynamicMap[k].Add(rt.gameObject);

            // Children are recorded before this object's own layer changes, and each child changes
            // its own layer in its own call.
            for (int i = 0; i < rt.childCount; i++)
            {
                AddToPreLayer(rt.GetChild(i));
            }

            // The layer is changed only after the old value has been stored.
            rt.gameObject.layer = LayerMask.NameToLayer("TutorialDynamic");
        }

        /// <summary>
        /// 显示引导手
        /// </summary>
        /// <param name="targetTransform"></param>
        /// <param name="targetCamera"></param>
        /// <returns></returns>
        private IEnumerator ShowHandle(Transform targetTransform, Camera targetCamera)
        {
            // Waits the hand delay, shows Handle and places it once over the target. It then picks
            // between the sprite hand and the arrow and appends a per-frame follower to
            // UpdateHandlePos; calling it twice stacks two followers.
            yield return new WaitForSeconds(_stepData.oTutorialHand.delay);

            if (Handle && this)
            {
                Handle.gameObject.SetActive(true);

                if (targetTransform && targetCamera)
                {
                    // The target's world position becomes a screen point through the target
                    // camera, then a point in the hand's parent rect through TutorialCamera, with
                    // the offsets added.
                    Vector3 handScreenPoint = targetCamera.WorldToScreenPoint(targetTransform.position);
                    if (Handle && Handle.activeInHierarchy)
                    {
                        Vector3 handWorldPoint;
                        RectTransformUtility.ScreenPointToWorldPointInRectangle(Handle.transform.parent as RectTransform,
                            handScreenPoint, TutorialCamera, out handWorldPoint);

                        ((Handle.transform as RectTransform)!).anchoredPosition3D = new Vector3(
                            handWorldPoint.x + _stepData.oTutorialHand.offset_x,
                            handWorldPoint.y + _stepData.oTutorialHand.offset_y, 0);
                    }
                }

                // A configured sprite hides the arrow and loads the hand image asynchronously from
                // the tutorial atlas.
                if (!string.IsNullOrEmpty(_stepData.oTutorialHand.sprite))
                {
                    arrow.gameObject.SetActive(false);
                    Handle.GetComponent<Image>().enabled = true;
                    SetItemIcon.SetIconAsync(atlasPath, _stepData.oTutorialHand.sprite, Handle.GetComponent<Image>(), true, false, null);
                }
                else
                {
                    arrow.gameObject.SetActive(true);
                    Handle.GetComponent<Image>().enabled = false;
                }

                // Every frame the follower applies the configured rotation and recomputes the
                // position. It works through viewport coordinates so the target camera and
                // TutorialCamera can differ in resolution or aspect.
                UpdateHandlePos += () =>
                 {
                     if (targetTransform && targetCamera)
                     {
                         Vector3 handScreenPoint = Vector3.zero;

                         handScreenPoint = targetCamera.WorldToScreenPoint(targetTransform.position);

                         // The offsets are added twice: once in viewport units and once in the
                         // parent's local units. For example, offset_x 0.1 moves the point by 10%
                         // of the screen width and then by 0.1 local units.
                         handScreenPoint = targetCamera.ScreenToViewportPoint(handScreenPoint);

                         if (Handle && Handle.activeInHierarchy)
                         {
                             if (_stepData != null && _stepData.oTutorialHand != null)
                             {
                                 Handle.transform.localRotation = (Quaternion.Euler(new Vector3(_stepData.oTutorialHand.rotationX, _stepData.oTutorialHand.rotationY, _stepData.oTutorialHand.rotationZ)));
                                 handScreenPoint = new Vector3(handScreenPoint.x + _stepData.oTutorialHand.offset_x, handScreenPoint.y + _stepData.oTutorialHand.offset_y);
                                 handScreenPoint = TutorialCamera.ViewportToScreenPoint(handScreenPoint);
                                 Vector2 handWorldPoint;
                                 RectTransformUtility.ScreenPointToLocalPointInRectangle(Handle.transform.parent as RectTransform, handScreenPoint, TutorialCamera, out handWorldPoint);

                                 (Handle.transform as RectTransform)!.anchoredPosition3D = new Vector3(
                                     handWorldPoint.x + _stepData.oTutorialHand.offset_x,
                                     handWorldPoint.y + _stepData.oTutorialHand.offset_y, 0);
                             }
                         }
                     }
                 };
            }
        }

        /// <summary>
        /// 延迟显示箭头
        /// </summary>
        /// <param name="arrows"></param>
        /// <returns></returns>
        private IEnumerator DelayShowArrows(List<OTutorialArrows> arrows, bool useMaskT = true)
        {
            // The arrows are sorted by delay on a copy, and each delay is waited after the
            // previous arrow. Delays 0.5 and 0.2 become 0.2 then 0.5, so the arrows appear at 0.2
            // s and 0.7 s.
            var sortedArrows = new List<OTutorialArrows>(arrows);
            sortedArrows.Sort((a, b) => a.delay.CompareTo(b.delay));
            float accdelay = 0f;
            TutorialModule tutorial = ZalvaNor.Game.Game.Instance.GetModule<TutorialModule>();
            string tutorialParentPath = string.Empty;
            if (tutorial != null && tutorial.currentNPC)
            {
                tutorialParentPath = GetParentPath(tutorial.currentNPC.transform);
            }

            // Before any arrow, and after tutorialStartData.delay, each ActivateDisplayButton
            // entry is sent to MN_MainPanel_ShowBtn as its two ';' parts. An entry "A;B" sends "A"
            // and "B", and "A" alone sends "A" and an empty string.
            if (_stepData != null && _stepData.tutorialStartData != null
                && _stepData.tutorialStartData.ActivateDisplayButton != null && _stepData.tutorialStartData.ActivateDisplayButton.Count > 0)
            {
                yield return new WaitForSeconds(_stepData.tutorialStartData.delay);
                foreach (var item in _stepData.tutorialStartData.ActivateDisplayButton)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        // Empty entries are skipped, so every broadcast carries at least one
                        // nonempty part.
                        var params_tmp = item.Split(';');
                        string tutorialFunction = string.Empty, enumType = string.Empty;
                        if (params_tmp.Length >= 1)
                        {
                            tutorialFunction = params_tmp[0];
                        }
                        if (params_tmp.Length >= 2)
                        {
                            enumType = params_tmp[1];
                        }
                        Messenger.Broadcast("MN_MainPanel_ShowBtn", tutorialFunction, enumType);
                    }
                }
            }

            for (int i = 0; i < sortedArrows.Count; i++)
            {
                yield return new WaitForSeconds(sortedArrows[i].delay);
                accdelay += sortedArrows[i].delay;
                Vector3 screenPoint = Vector3.zero;
                // ui_obj holds a path, optionally followed by two scale values that
                // CreateImageMask reads.
                if (!string.IsNullOrEmpty(sortedArrows[i].ui_obj))
                {
                    var ui_obj_params = sortedArrows[i].ui_obj.Split(';');

                    int tryTime = 1;
                    Transform uiObjTrans = null;
                    Camera uiCamera = null;

                    string itemPath = string.Empty;
                    // Polls once per frame until the target exists. A path inside currentNPC's own
                    // hierarchy is resolved with Transform.Find relative to the NPC; other paths
                    // use GameObject.Find.
                    while (uiObjTrans == null)
                    {
                        GameObject obj = null;
                        // For an NPC at "Root/Npc", the path "Root/Npc/Head" leaves "/Head", which
                        // becomes "Head" for Find. The exact NPC path selects the NPC itself.
                        if (!string.IsNullOrEmpty(ui_obj_params[0]) && !string.IsNullOrEmpty(tutorialParentPath) && ui_obj_params[0].Contains(tutorialParentPath))
                        {
                            string targetPath = ui_obj_params[0].Replace(tutorialParentPath, "");
                            if (string.IsNullOrEmpty(targetPath))
                            {
                                obj = tutorial.currentNPC.gameObject;
                            }
                            else
                            {
                                if (targetPath.StartsWith("/"))
                                {
                                    targetPath = targetPath.Remove(0, 1);
                                }
                                obj = tutorial.currentNPC.transform.Find(targetPath)?.gameObject;
                            }
                        }
                        else
                        {
                            // itemPath is only recorded for paths resolved through
                            // GameObject.Find, so CreateImageMask's move mode can match only those
                            // targets.
                            obj = GameObject.Find(ui_obj_params[0]);
                            if (obj)
                            {
                                itemPath = ui_obj_params[0];
                            }
                        }
                        if (obj)
                        {
                            uiObjTrans = obj.transform;

                            var t = uiObjTrans.GetComponentInParent<Canvas>();
                            if (t == null)
                            {
                                // A target outside any Canvas keeps uiCamera null, and
                                // CreateImageMask then picks a camera by the target's layer.
                                break;
                            }
                            uiCamera = t.worldCamera;
                            break;
                        }

                        if (uiObjTrans == null)
                        {
                            ADebug.Log("Tutorial", "找不到引导对应指引的ui_obj, 资源名为 {0}, 正在进行第{1}次尝试寻找资源 ", ui_obj_params[0], tryTime);
                            ++tryTime;
                        }
                        // After 90 missed frames an error is logged and the tutorial module is
                        // asked to stop within 0.5 s; the loop still yields and keeps looking.
                        if (tryTime > 90)
                        {
                            ADebug.LogE("Tutorial", "找不到引导对应指引的ui_obj, 资源名为 {0}, 请检查物体索引路径或关联新资源 ", ui_obj_params[0]);
                            ZalvaNor.Game.Game.Instance.GetModule<TutorialModule>().Stop(0.5f);
                        }
                        yield return null;
                    }

                    // Takes the first Button on the target or its children, so clicks on the temp
                    // button can be passed on to it.
                    var btn = uiObjTrans.GetComponentInChildren<Button>();
                    CreateImageMask(uiObjTrans.gameObject, btn, sortedArrows[i], uiCamera, useMaskT, itemPath);

                    var cam = GetCamOfGameObject(uiObjTrans.gameObject);
                    // The screen point comes from the camera that renders the target's layer,
                    // which may differ from the canvas camera used for the mask.
                    UpdateScreenPos = () =>
                    {
                        Vector3 screenPointTmp = Vector3.zero;
                        if (cam != null)
                        {
                            screenPointTmp = cam.WorldToScreenPoint(uiObjTrans.position);
                            screenPointTmp.z = 0;
                        }
                        return screenPointTmp;
                    };
                    screenPoint = UpdateScreenPos();

                    uiCamera = null;
                }

                if (s_arrowPrefab == null)
                {
                    continue;
                }

                var arrowObj = Instantiate(s_arrowPrefab);
                if (arrowObj == null)
                {
                    continue;
                }

                if (_arrowObjs == null)
                {
                    _arrowObjs = new List<GameObject>();
                }
                _arrowObjs.Add(arrowObj);
                arrowObj.transform.SetParent(CanvasTransform);


                // A zero-scale arrow is still instantiated and recorded in _arrowObjs for later
                // destruction, but stays hidden and gets no position updates.
                if (sortedArrows[i].scale == 0)
                {
                    arrowObj.SetActive(false);
                    continue;
                }

                arrowObj.SetActive(true);
                arrowObj.transform.localScale = Vector3.one * sortedArrows[i].scale;
                arrowObj.transform.localRotation = Quaternion.Euler(0F, 0F, sortedArrows[i].angle);

                var arrow = sortedArrows[i];

                // Captures this iteration's arrow data. It converts the screen point to world
                // space through the camera that renders the arrow's own layer, flattens z in world
                // and local space, and then adds the pixel offsets in anchored space.
                UpdateArrowPos = (pos) =>
                    {
                        if (!string.IsNullOrEmpty(arrow.ui_obj))
                        {
                            // Arrows without ui_obj keep wherever they were instantiated.
                            Vector3 worldPos = GetCamOfGameObject(arrowObj.gameObject).ScreenToWorldPoint(pos);

                            arrowObj.transform.position = new Vector3(worldPos.x, worldPos.y, 0);

                            var a = arrowObj.transform.localPosition;
                            a.z = 0;
                            arrowObj.transform.localPosition = a;
                            arrowObj.GetComponent<RectTransform>().anchoredPosition3D += new Vector3(arrow.offset_x, arrow.offset_y, 0);
                        }
                    };

                UpdateArrowPos(screenPoint);
            }
        }

        /// <summary>
        /// Applies the layer to children before their parent, recursively across the whole
        /// hierarchy.
        /// </summary>
        private void SetToLayer(Transform tf, LayerMask layerMask)
        {
            if (tf.childCount > 0)
            {
                for (int i = 0; i < tf.childCount; i++)
                {
                    Transform childTf = tf.GetChild(i);
                    SetToLayer(childTf, layerMask);
                }
            }

            if (tf)
            {
                tf.gameObject.layer = layerMask;
            }
        }

        /// <summary>
        /// Adjusts a highlight clone by name markers anywhere in its hierarchy: names containing
        /// "_noTutorial" are deactivated, "_tutorialNoAlpha" makes the Image fully transparent, and
        /// "_tutoriallNoAmiator" disables the Animator. A name can match more than one marker.
        /// </summary>
        private void HideNoTutorialNode(Transform tf)
        {

            if (tf.childCount > 0)
            {
                for (int i = 0; i < tf.childCount; i++)
                {
                    Transform childTf = tf.GetChild(i);
                    HideNoTutorialNode(childTf);
                }
            }

            var name = tf.name;
            if (name.Contains("_noTutorial"))
            {
                tf.gameObject.SetActive(false);
            }
            if (name.Contains("_tutorialNoAlpha"))
            {
                if (tf.TryGetComponent<UnityEngine.UI.Image>(out var t))
                {
                    t.color = new Color(0f, 0f, 0f, 0f);
                }
            }
            if (name.Contains("_tutoriallNoAmiator"))
            {
                if (tf.TryGetComponent<Animator>(out var a))
                {
                    a.enabled = false;
                }
            }
        }

        /// <summary>
        /// Builds the full hierarchy path by prepending parent names up to the root. For Root &gt;
        /// Mid &gt; Leaf it returns "Root/Mid/Leaf"; a null start returns an empty string.
        /// </summary>
        private string GetParentPath(Transform startT)
        {
            string path = string.Empty;
            if (startT != null)
            {
                path = startT.name;
                Transform pt = startT.parent;
                while (pt != null)
                {
                    path = pt.name + "/" + path;
                    pt = pt.parent;
                }
            }

            return path;
        }

        /// <summary>
        /// 延迟显示场景遮罩
        /// </summary>
        /// <returns></returns>
        private IEnumerator DelayShowScene()
        {
            // Holds the step in a local variable so the waits below keep using the step that
            // started them, although the hand and mask checks further down read _stepData again.
            var _oTutorialSteps = _stepData;
            yield return new WaitForSeconds(_oTutorialSteps.delay);
            var sceneItems = _oTutorialSteps.sceneItemList;
            // Sorts the step's own sceneItemList in place, whereas the arrows are copied before
            // sorting.
            sceneItems.Sort((a, b) => a.delay.CompareTo(b.delay));
            float accdelay = 0f;

            Camera cam = null;
            if (ZalvaNor.Game.Game.Instance.MainCamera != null)
            {
                cam = ZalvaNor.Game.Game.Instance.MainCamera;
            }
            else
            {
                cam = Camera.main;
            }
            // The mask and trigger cameras copy the game camera's position and zoom so clones
            // rendered by MaskCamera overlay the real scene.
            MaskCamera.orthographicSize = cam.orthographicSize;
            MaskCamera.transform.position = cam.transform.position;

            TriggerCamera.orthographicSize = cam.orthographicSize;
            TriggerCamera.transform.position = cam.transform.position;

            // UI-button scene steps run DelayShowArrows in parallel without dimming (useMaskT
            // false), and the scene items below go ahead without waiting for it.
            if (_oTutorialSteps.isUIButton)
            {
                StartCoroutine(DelayShowArrows(_oTutorialSteps.arrows, false));
            }
            else
            {
                // Otherwise each arrow's target becomes a tappable clone registered in
                // sceneTapTargets, which is cleared first so old targets cannot be tapped.
                sceneTapTargets.Clear();
                var arrowTmp = new List<OTutorialArrows>(_oTutorialSteps.arrows);
                arrowTmp.Sort((a, b) => a.delay.CompareTo(b.delay));
                GameObject clone = null;
                for (int i = 0; i < arrowTmp.Count; i++)
                {
                    yield return new WaitForSeconds(arrowTmp[i].delay);
                    accdelay += arrowTmp[i].delay;
                    Vector3 screenPoint = Vector3.zero;
                    if (!string.IsNullOrEmpty(arrowTmp[i].ui_obj))
                    {
                        var objsParams = arrowTmp[i].ui_obj.Split(';');
                        // The inner loop breaks after its first pass, so only the first ';'
                        // segment of each arrow is cloned. clone ends up holding the last arrow's
                        // result, or null if that lookup failed.
                        for (int j = 0; j < objsParams.Length; j++)
                        {
                            var target = objsParams[j];
                            clone = ShowSceneObj(target, true, true);
                            break;
                        }
                    }
                }

                // The hand tracks the last clone through MaskCamera, which renders it.
                if (clone != null && _stepData.oTutorialHand != null)
                {
                    StartCoroutine(ShowHandle(clone.transform, MaskCamera));
                }
            }

            /*渲染场景物体*/
            for (int i = 0; i < sceneItems.Count; i++)
            {
                // Scene items wait their sorted delays after the arrows have finished.
                yield return new WaitForSeconds(sceneItems[i].delay);
                accdelay += sceneItems[i].delay;
                Vector3 screenPoint = Vector3.zero;
                if (!string.IsNullOrEmpty(sceneItems[i].scene_obj))
                {
                    // Every ';' segment of a scene item is cloned for display only, with colliders
                    // disabled and no tap target.
                    var objsParams = sceneItems[i].scene_obj.Split(';');
                    for (int j = 0; j < objsParams.Length; j++)
                    {
                        var str = objsParams[j];
                        ShowSceneObj(str, false, true, true);
                    }
                }
            }

            // && binds tighter than ||, so the scene mask is shown for non-UI steps that have
            // arrows, or for any step that has scene items.
            if (!_oTutorialSteps.isUIButton && _oTutorialSteps.arrows.Count > 0 || _oTutorialSteps.sceneItemList.Count > 0)
            {
                DisplayMaskImageForUI.gameObject.SetActive(false);
                DisplayMaskImage.gameObject.SetActive(true);
                Color c = DisplayMaskImage.color;
                c.a = _stepData.mask_transparent;
                DisplayMaskImage.color = c;
            }

        }

        /// <summary>
        /// Clones a scene object under SpriteRoot so it draws through the mask. A target inside the
        /// current NPC is resolved relative to the NPC, as in DelayShowArrows. Returns the clone,
        /// or null when the target is not found.
        /// </summary>
        private GameObject ShowSceneObj(string target, bool AddToBtn = false, bool originalToBtn = true, bool removeBtn = false)
        {
            TutorialModule tutorial = ZalvaNor.Game.Game.Instance.GetModule<TutorialModule>();
            string tutorialParentPath = string.Empty;
            if (tutorial != null && tutorial.currentNPC)
            {
                tutorialParentPath = GetParentPath(tutorial.currentNPC.transform);
            }

            GameObject go = null;
            if (!string.IsNullOrEmpty(target) && !string.IsNullOrEmpty(tutorialParentPath) && target.Contains(tutorialParentPath))
            {
                string targetPath = target.Replace(tutorialParentPath, "");
                if (string.IsNullOrEmpty(targetPath))
                {
                    go = tutorial.currentNPC.gameObject;
                }
                else
                {
                    if (targetPath.StartsWith("/"))
                    {
                        targetPath = targetPath.Remove(0, 1);
                    }
                    go = tutorial.currentNPC.transform.Find(targetPath)?.gameObject;
                }
            }
            else
            {
                go = GameObject.Find(target);
            }

            if (go)
            {
                var rootGo = go;
                var npc = go.GetComponent<NPCBase>();
                Animator anim = null;
                bool animEnabled = true;
                Vector3 rootScale = go.transform.localScale;

                // For an NPC with an animator, the animator's object is cloned instead of the NPC
                // root, and the tap target may still point at the root.
                if (npc != null)
                {
                    anim = npc.anim;

                    if (anim != null)
                    {
                        go = anim.gameObject;
                        //修改动画播放器类型，否则动画不会播放
                        animEnabled = anim.enabled;
                        anim.enabled = false;
                    }
                }

                // The animator was disabled just before this Instantiate, so the clone's copy
                // starts disabled, and the original's previous state is restored right after.
                var clone = Instantiate(go, SpriteRoot);

                if (anim != null)
                {
                    anim.enabled = animEnabled;
                }

                if (clone)
                {
                    clone.transform.position = go.transform.position;
                    // The clone of an animator child gets the child's scale times the root's
                    // scale, so it matches the root-level size after being reparented to
                    // SpriteRoot; a clone of the root keeps the root's scale.
                    if (go != rootGo)
                        clone.transform.localScale = new Vector3(go.transform.localScale.x * rootScale.x, go.transform.localScale.y * rootScale.y, go.transform.localScale.z * rootScale.z);

                    // Every sprite renderer in the clone is drawn with maskMaterial on the Mask
                    // layer, the only layer EasyTouch picks during a step.
                    var renderers = clone.GetComponentsInChildren<SpriteRenderer>();
                    if (renderers != null)
                    {
                        foreach (var it in renderers)
                        {
                            it.material = maskMaterial;
                            it.gameObject.layer = LayerMask.NameToLayer("Mask");
                            // Tappable clones get a BoxCollider2D on each renderer object;
                            // display-only clones have their existing collider disabled instead.
                            if (!removeBtn)
                            {
                                it.gameObject.AddComponent<BoxCollider2D>();
                            }
                            else
                            {
                                var c = it.gameObject.GetComponent<Collider2D>();
                                if (c != null)
                                {
                                    c.enabled = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        clone.layer = LayerMask.NameToLayer("Mask");
                    }

                    var collider2Ds = clone.GetComponentsInChildren<Collider2D>();
                    if (collider2Ds != null)
                    {
                        if (removeBtn == true)
                        {
                            foreach (var coll in collider2Ds)
                            {
                                coll.enabled = false;
                            }
                        }
                    }

                    // Each clone appends its own follower, so an NPC that moves is tracked every
                    // frame until the delegate is cleared.
                    UpdateScenePos += () =>
                    {
                        if (clone && go && clone.activeInHierarchy)
                        {
                            clone.transform.position = go.transform.position;
                        }
                    };

                    // The key is the clone's name. Dictionary.Add throws when two clones with the
                    // same name are registered in one step.
                    if (AddToBtn)
                    {
                        if (originalToBtn)
                        {
                            sceneTapTargets.Add(clone.name, rootGo);
                        }
                        else
                        {
                            sceneTapTargets.Add(clone.name, go);
                        }
                        // Turning off UI detection keeps taps from being swallowed by UI before
                        // EasyTouch picks the clone; ResetEasyTouch restores the saved setting.
                        EasyTouch.SetEnableUIDetection(false);
                    }

                    return clone;
                }
            }
            return null;
        }

        /// <summary>
        /// 解锁对应遮罩
        /// </summary>
        /// <param name="unLockedObjs"></param>
        /// <returns></returns>
        private IEnumerator DelayShowUnlockObj(List<string> unLockedObjs)
        {
            // After the step delay, each path is searched under every GuiRoot-tagged object with
            // Transform.Find, polling once per frame. Once found, an inert copy is built under
            // BgRoot and made to follow the original each frame.
            yield return new WaitForSeconds(_stepData.delay);
            foreach (var unLockedObj in unLockedObjs)
            {
                if (!string.IsNullOrEmpty(unLockedObj))
                {

                    int tryTime = 1;
                    Transform uiObjTrans = null;
                    while (uiObjTrans == null)
                    {
                        // Both branches below call the same Find; the first GuiRoot that contains
                        // the path wins.
                        var objs = GameObject.FindGameObjectsWithTag("GuiRoot");
                        for (int i = 0; i < objs.Length; i++)
                        {
                            //首页物体临时判断
                            if (objs[i].name.Equals("UIRoot"))
                            {
                                uiObjTrans = objs[i].transform.Find(unLockedObj);
                            }
                            else
                            {
                                uiObjTrans = objs[i].transform.Find(unLockedObj);
                            }
                            if (uiObjTrans != null)
                            {
                                break;
                            }
                        }
                        if (uiObjTrans == null)
                        {
                            ADebug.Log("Tutorial", "找不到引导对应指引的ui_obj, 资源名为 {0}, 正在进行第{1}次尝试寻找资源 ", unLockedObj, tryTime);
                            ++tryTime;
                        }

                        // After 90 missed frames the error is logged and the module is asked to
                        // stop, while the loop keeps polling.
                        if (tryTime > 90)
                        {
                            ADebug.LogE("Tutorial", "找不到引导对应指引的ui_obj, 资源名为 {0}, 请检查物体索引路径或关联新资源 ", unLockedObj);
                            ZalvaNor.Game.Game.Instance.GetModule<TutorialModule>().Stop(0.5f);
                        }
                        yield return null;
                    }

                    var cam = GetCamOfGameObject(uiObjTrans.gameObject);

                    // The copy is only for display: a CanvasGroup is forced to alpha 1, and
                    // event-handling components are removed below.
                    var unlockObj = Instantiate(uiObjTrans.gameObject, BgRoot);
                    if (unlockObj.GetComponent<CanvasGroup>())
                    {
                        unlockObj.GetComponent<CanvasGroup>().alpha = 1f;
                    }

                    // Each RectTransform in the copy moves to the Tutorial layer, and every
                    // component that handles EventSystem events is destroyed so the copy cannot
                    // receive clicks. Destroy takes effect at the end of the frame.
                    var trs = unlockObj.GetComponentsInChildren<RectTransform>();

                    foreach (var item in trs)
                    {
                        var tf = item;
                        tf.gameObject.layer = LayerMask.NameToLayer("Tutorial");
                        var cps = tf.GetComponents<Component>();
                        foreach (var cp in cps)
                        {
                            if (cp is IEventSystemHandler)
                            {
                                ADebug.Log("Tutorial", "Destroy component {0}", cp);
                                Destroy(cp);
                            }
                        }
                    }

                    // Removing the copy's own Canvas and GraphicRaycaster lets it render inside
                    // the tutorial canvas instead of as a separate canvas.
                    var gc = unlockObj.GetComponent<GraphicRaycaster>();
                    var c = unlockObj.GetComponent<Canvas>();
                    if (gc != null)
                    {
                        Destroy(gc);
                    }
                    if (c != null)
                    {
                        Destroy(c);
                    }
                    var unlockObjTrans = unlockObj.transform as RectTransform;

                    var unLock = uiObjTrans as RectTransform;

                    // Maps the original's screen position into TutorialCamera world space and
                    // zeroes z in world and anchored space, so the copy stays in the canvas plane.
                    // The first call places the copy immediately.
                    UpdateUnLock += () =>
                    {
                        unlockObj.transform.localScale = uiObjTrans.localScale;
                        Vector3 screenPointTmp = RectTransformUtility.WorldToScreenPoint(cam, unLock!.position);

                        var worldPos = TutorialCamera.ScreenToWorldPoint(screenPointTmp);
                        worldPos.z = 0;
                        unlockObjTrans!.position = worldPos;

                        var p = unlockObjTrans.anchoredPosition3D;
                        p.z = 0;
                        unlockObjTrans.anchoredPosition3D = p;
                    };
                    UpdateUnLock();
                }
            }
        }

        /// <summary>
        /// 播放引导手指指针动画
        /// </summary>
        /// <returns></returns>
        public void HandAnim(Vector3 beginPos, Vector3 endPos, ETutorialHandAnimType animType, OTutorialCells tutorialCell)
        {
            // Takes a hand from the pool or instantiates one under CanvasGroup. The hand prefab
            // must have a child named "hand" with an Animator.
            GameObject _newHand;
            Tweener moveTween = null;
            //复用引导指针
            if (handsPool.Count > 0)
            {
                _newHand = handsPool.Dequeue();
                m_hands.Add(_newHand);
            }
            else
            {
                _newHand = Instantiate(HandPrefab, CanvasGroup.transform);
                m_hands.Add(_newHand);
            }

            _newHand.gameObject.SetActive(true);

            HandAnimator = _newHand.transform.Find("hand").GetComponent<Animator>();
            // A swipe hides the hand for 0.1 s, then tweens it from beginPos to endPos over
            // hand_duration after a 0.4 s delay.
            if (animType == ETutorialHandAnimType.TH_Swipe)
            {
                _newHand.gameObject.SetActive(false);
                ADebug.Log("", "{0} - {1}", beginPos, endPos);
                SuperInvoke.Run(0.1f, () =>
                {
                    _newHand.gameObject.SetActive(true);
                    _newHand.transform.position = beginPos;
                    moveTween = _newHand.transform.DOMove(endPos, tutorialCell.hand_duration).SetEase(Ease.Linear);
                    moveTween.ChangeStartValue(beginPos);
                    // Auto-kill is off so the same tween can be restarted by the repeating job
                    // instead of being rebuilt.
                    moveTween.SetAutoKill(false);
                    moveTween.SetDelay(0.4f);

                    // Both named jobs repeat with period hand_delay + hand_duration + 0.4; for
                    // hand_delay 1 and duration 1.5 that is 2.9 s. ClearMask kills them by name.
                    SuperInvoke.RunRepeat(0f, tutorialCell.hand_delay + tutorialCell.hand_duration + 0.4f, -1, "TutorialHandTapDown", () =>
                    {
                        HandAnimator.Play("idle");
                    });
                    SuperInvoke.RunRepeat(0f, tutorialCell.hand_delay + tutorialCell.hand_duration + 0.4f, -1, "TutorialHandSwap", () =>
                    {
                        moveTween.Restart(true);
                    });

                });
            }
            else if (animType == ETutorialHandAnimType.TH_Tap)
            {
                // Tap-style hands are pinned at beginPos with z 0, and the appended delegate
                // re-pins them each frame until tracking is cleared.
                _newHand.transform.position = new Vector3(beginPos.x, beginPos.y, 0);
                HandAnimator.Play("click");
                UpdateTutorialPos += () =>
                {
                    _newHand.transform.position = new Vector3(beginPos.x, beginPos.y, 0);
                };
            }
            else if (animType == ETutorialHandAnimType.TH_DoubleTap)
            {
                _newHand.transform.position = new Vector3(beginPos.x, beginPos.y, 0);
                HandAnimator.Play("doubleclick");

                UpdateTutorialPos += () =>
                {
                    _newHand.transform.position = new Vector3(beginPos.x, beginPos.y, 0);
                };
            }
            else if (animType == ETutorialHandAnimType.TH_TapHold)
            {
                _newHand.transform.position = new Vector3(beginPos.x, beginPos.y, 0);
                HandAnimator.Play("idle");
                UpdateTutorialPos += () =>
                {
                    _newHand.transform.position = new Vector3(beginPos.x, beginPos.y, 0);
                };
            }
        }

        private void OnDisable()
        {
            // Removes the same seven subscriptions that OnEnable adds, then Clear resets EasyTouch
            // and drops the step and its visuals.
            Messenger.RemoveListener<ZalvaNor.Game.NPCBase>("MN_NPCCreated", OnNPCEnter);
            Messenger.RemoveListener<int>("MN_ManuallyAddCustom", OnManuallyAddCustom);
            Messenger.RemoveListener<NPCBase>("MN_NPC_LeaveScene", OnNPCLeave);
            Messenger.RemoveListener("MN_DialogueClose", OnDialogueClose);
            Messenger.RemoveListener("MN_Tutorial_FinishPlayBuyAnimation", OnPlayBuyAnimation);
            Messenger.RemoveListener<NPCBase>(MessageName.MN_Tutorial_NPCBuy, OnNPCBuy);
            Messenger.RemoveListener("MN_Tutorial_UIReturn", TutorialUIReturn);
            Clear();
            // The tap handler is removed last, after Clear has nulled the step.
            EasyTouch.On_SimpleTap -= OnSimpleTap;
        }

        private void OnDestroy()
        {
            // Clear runs before the temporary render textures are returned to the pool.
            Clear();
            //释放 renderTexture
            if (renderTexture != null)
                RenderTexture.ReleaseTemporary(renderTexture);


            if (tutorialDynamicTexture != null)
                RenderTexture.ReleaseTemporary(tutorialDynamicTexture);
        }

        /// <summary>
        /// Restores EasyTouch first, then drops the step, hides both canvas groups, hides the masks
        /// and destroys the per-step objects.
        /// </summary>
        private void Clear()
        {
            ResetEasyTouch();
            _stepData = null;

            if (CanvasGroup)
            {
                CanvasGroup.alpha = 0f;
            }
            if (canvasGroupMask)
            {
                canvasGroupMask.alpha = 0f;
            }

            HideMask();
            ClearMask();
        }

        public void OnClickBg()
        {
            if (!EnableClick)
            {
                return;
            }

            // Only TS_UIClick steps advance on a background click, and not after HideAsync until
            // the next OnLoadStep sets canClickBtn again.
            if (_stepData != null && _stepData.finish_type == ETutorialStepFinishType.TS_UIClick && canClickBtn)
            {
                ZalvaNor.Game.Game.Instance.GetModule<TutorialModule>().NextTutorial(false);
            }
        }

        /// <summary>
        /// Only TS_DialogClick steps advance on a dialog click, under the same EnableClick and
        /// canClickBtn gates.
        /// </summary>
        public void OnDialogNextClick()
        {
            if (!EnableClick)
            {
                return;
            }

            //点击对话框触发下一步
            if (_stepData != null && _stepData.finish_type == ETutorialStepFinishType.TS_DialogClick && canClickBtn)
            {
                ZalvaNor.Game.Game.Instance.GetModule<TutorialModule>().NextTutorial(false);
            }
        }

        public void HideAsync(TweenCallback onCompleted, float during = 0.5f)
        {
            // Hides the overlay at once and deactivates, without destroying, every child of the
            // highlight roots.
            CanvasGroup.alpha = 0f;
            DialogBox.gameObject.SetActive(false);
            foreach (Transform item in ImageRoot)
            {
                item.gameObject.SetActive(false);
            }
            foreach (Transform item in SpriteRoot)
            {
                item.gameObject.SetActive(false);
            }

            foreach (Transform item in buttonRoot)
            {
                item.gameObject.SetActive(false);
            }

            foreach (Transform item in triggerRoot)
            {
                item.gameObject.SetActive(false);
            }

            foreach (Transform item in BgRoot)
            {
                item.gameObject.SetActive(false);
            }

            // onCompleted runs after `during` seconds unless the view has been destroyed by then.
            var job = SuperInvoke.Run(() =>
            {
                if (this)
                {
                    onCompleted();
                }

            }, during);
            ZalvaNor.Game.Game.Instance.GetModule<TutorialModule>().superInvoke_Job.Add(job);

            // Killing the mask tween stops a pending fade-in from bringing the mask back after it
            // was hidden.
            canvasGroupMask.DOKill();
            canvasGroupMask.alpha = 0f;
            canClickBtn = false;
            isClickSkip = false;
        }

        public void HideMask()
        {
            // Hides the masks and the hand and makes the black image fully transparent, leaving
            // the created clones in place.
            UpdateHandlePos = null;
            if (DisplayMaskImage)
            {
                DisplayMaskImage.gameObject.SetActive(false);
            }

            if (DisplayMaskImageForUI)
            {
                DisplayMaskImageForUI.gameObject.SetActive(false);
            }


            if (Handle)
            {
                Handle.gameObject.SetActive(false);
            }

            if (BlackImage)
            {
                Image image = BlackImage.GetComponent<Image>();
                if (image != null)
                {
                    image.color = new Color(0f, 0f, 0f, 0f);
                }
            }
        }

        /// <summary>
        /// Drops every per-frame delegate, hides the dynamic view and makes both masks transparent
        /// while keeping their RGB. It then puts every object that AddToPreLayer recorded back on
        /// its original layer.
        /// </summary>
        public void ClearUpdate()
        {
            UpdateHandlePos = null;
            UpdateScenePos = null;
            UpdateTutorialPos = null;
            UpdateArrowPos = null;
            UpdateHandPos = null;
            UpdateScreenPos = null;
            UpdateUnLock = null;

            m_btn = null;


            turoaiDynamic.gameObject.SetActive(false);
            TutorialDynamicCamera.gameObject.SetActive(false);
            DisplayMaskImage.color = new Color(DisplayMaskImage.color.r, DisplayMaskImage.color.g, DisplayMaskImage.color.b, 0f);
            DisplayMaskImageForUI.color = new Color(DisplayMaskImageForUI.color.r, DisplayMaskImageForUI.color.g, DisplayMaskImageForUI.color.b, 0f);
            // Destroyed objects in the record are skipped, and the record is emptied afterwards.
            if (preDynamicMap.Count > 0)
            {
                foreach (var k in preDynamicMap)
                {
                    foreach (var item in k.Value)
                    {
                        if (item != null)
                            item.layer = (int)k.Key;
                    }
                }
                preDynamicMap.Clear();
            }
        }

        /// <summary>
        /// Maps an original layer to the objects taken from it by AddToPreLayer.
        /// </summary>
        private Dictionary<LayerMask, List<GameObject>> preDynamicMap = new Dictionary<LayerMask, List<GameObject>>();


        //每步开始前清理
        public void ClearOnStart()
        {
            // Runs before a step starts. It restores EasyTouch, hides the hand and, if
            // CreateImageMask moved a real UI object, puts that object back.
            ResetEasyTouch();
            Handle.gameObject.SetActive(false);
            // Undoes a move from CreateImageMask: the real object goes back under its old parent
            // and position, with its layer, sorting components and particle layers and orders
            // restored, and the temporary button is removed.
            if (move)
            {
                move = false;
                if (preObject)
                {
                    // The parent is restored without keeping world position, and then the saved
                    // anchored position is applied.
                    preObject.transform.SetParent(prePathParent, false);
                    (preObject.transform as RectTransform)!.anchoredPosition3D = prePos;

                    preObject.gameObject.SetActive(true);
                    SetToLayer(preObject.transform, preUILayerMask);
                    //设置动画
                    var rens = preObject.GetComponentsInChildren<SortRendererOrder>(true);
                    // SortRendererOrder components were disabled when the object was moved;
                    // inactive ones are re-enabled too, because the search includes inactive
                    // children.
                    foreach (var item in rens)
                    {
                        item.enabled = true;
                    }
                    //设置特效图层
                    var particles = preObject.GetComponentsInChildren<ParticleSystem>();
                    foreach (var item in particles)
                    {
                        // Particle systems with no saved entry keep their current layer and order.
                        var r = item.GetComponent<Renderer>();
                        // Particle layers and orders are stored by name, so two particle systems
                        // with the same name share one saved value.
                        if (preParticle.ContainsKey(item.name))
                        {
                            r.sortingLayerID = preParticle[item.name];
                            r.sortingOrder = preParticleOrder[item.name];
                        }
                    }

                    // The temp button was parented under the moved object, so it is destroyed
                    // here.
                    if (tempAddBtn)
                    {
                        Destroy(tempAddBtn);
                    }
                }
            }
        }

        //每步结束时清理
        public void ClearMask()
        {
            // Runs when a step ends. It drops delegates, hides the hand, destroys arrows
            // immediately, kills the hand jobs, deactivates every hand and destroys the clones
            // under all highlight roots.
            UpdateHandlePos = null;
            UpdateScenePos = null;
            UpdateTutorialPos = null;
            UpdateArrowPos = null;
            UpdateHandPos = null;
            UpdateScreenPos = null;
            UpdateUnLock = null;

            if (Handle)
            {
                Handle.gameObject.SetActive(false);
            }


            if (_arrowObjs != null)
            {
                for (int i = 0; i < _arrowObjs.Count; i++)
                {
                    if (_arrowObjs[i])
                        DestroyImmediate(_arrowObjs[i]);
                }

                _arrowObjs.Clear();
            }

            // Only jobs named "TutorialHandSwap" and "TutorialHandTapDown" are started in this
            // class; the other names are killed as well.
            SuperInvoke.Kill("TutorialHandSwap", "TutorialHandSingletap", "TutorialHandDoubleTap", "TutorialHandTapDown");

            if (HandPrefab)
            {
                HandPrefab.SetActive(false);
            }
            foreach (var tf in m_hands)
            {
                if (tf)
                {
                    tf.transform.DOKill();
                    tf.SetActive(false);
                }
            }
            // Destroy is deferred to the end of the frame, so the children stay enumerable while
            // the loop runs.
            foreach (Transform tf in ImageRoot)
            {
                if (tf)
                    Destroy(tf.gameObject);
            }

            if (ImageRoot)
                for (int i = 0; i < ImageRoot.childCount; i++)
                {
                    Destroy(ImageRoot.GetChild(i).gameObject);
                }
            foreach (Transform tf in SpriteRoot)
            {
                if (tf)
                    Destroy(tf.gameObject);
            }
            foreach (Transform tf in buttonRoot)
            {
                if (tf)
                    Destroy(tf.gameObject);
            }
            foreach (Transform tf in triggerRoot)
            {
                if (tf)
                    Destroy(tf.gameObject);
            }
            foreach (Transform tf in BgRoot)
            {
                if (tf)
                    Destroy(tf.gameObject);
            }

            if (SpriteRoot)
                for (int i = 0; i < SpriteRoot.childCount; i++)
                {
                    if (SpriteRoot.GetChild(i))
                        Destroy(SpriteRoot.GetChild(i).gameObject);
                }

            // Removes TimerManager timers registered for this instance.
            Singleton<TimerManager>.instance.RemoveTimersByClass(this);
        }

        /// <summary>
        /// Sorting layer and order of particle systems, keyed by particle name, saved before a move
        /// and restored by ClearOnStart. Two systems with the same name share one entry.
        /// </summary>
        private Dictionary<string, int> preParticle = new Dictionary<string, int>();
        private Dictionary<string, int> preParticleOrder = new Dictionary<string, int>();
        /// <summary>
        /// 创建UI按钮遮罩
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="btn"></param>
        /// <param name="arrow"></param>
        /// <param name="cam"></param>
        public void CreateImageMask(GameObject obj, Button btn = null, OTutorialArrows arrow = null, Camera cam = null, bool useMaskT = true, string itemPath = "")
        {
            // Highlights a UI target. With step data, the real object is moved under buttonRoot
            // when it is the tutorialDynamic move item; otherwise a copy is made there. A
            // transparent temp button is placed on top to catch the click. Without step data, an
            // inert display copy is built under BgRoot.
            if (cam == null)
            {
                cam = GetCamOfGameObject(obj);
            }
            // obj must not be null: its transform is read before the null check below.
            var trans = obj.transform as RectTransform;
            DisplayMaskImageForUI.gameObject.SetActive(true);
            DisplayMaskImageForUI.raycastTarget = false;
            if (DisplayMaskImageForUI != null && _stepData != null)
            {
                Color c = DisplayMaskImageForUI.color;
                c.a = 0;
                DisplayMaskImageForUI.color = c;
                c.a = (_stepData.mask_transparent);
                DisplayMaskImageForUI.color = c;
            }

            // UI highlights use the UI mask, so the scene mask is hidden.
            DisplayMaskImage.gameObject.SetActive(false);

            if (obj != null && _stepData != null)
            {
                m_btn = obj.gameObject;
                obj.SetActive(true);

                //判断新手引导是否需要移动物体
                string taskTarObjPath = string.Empty;
                // Move mode needs tutorialDynamic.move, at least one item, and an itemPath equal
                // to the first item.
                if (_stepData.tutorialDynamic != null && _stepData.tutorialDynamic.item.Count > 0 && _stepData.tutorialDynamic.move)
                {
                    taskTarObjPath = _stepData.tutorialDynamic.item[0];
                }

                GameObject _parentBtn = null;
                if (!string.IsNullOrEmpty(taskTarObjPath) && itemPath == taskTarObjPath)
                {
                    move = true;
                    //记录层级与排序数据
                    _parentBtn = obj;

                    preObject = obj;
                    var preCanvas = preObject.GetComponentInParent<Canvas>();
                    // The sorting order of the original canvas is kept so particle orders can be
                    // shifted to the new canvas below.
                    var preOrder = preCanvas.sortingOrder;
                    prePathParent = obj.transform.parent;
                    prePos = (obj.transform as RectTransform)!.anchoredPosition3D;
                    // Assigning parent keeps the world position; z is then flattened in anchored
                    // space.
                    _parentBtn.transform.parent = buttonRoot;
                    //存储图层
                    preUILayerMask = obj.layer;
                    var tempPos = (_parentBtn.transform as RectTransform)!.anchoredPosition3D; ;
                    tempPos = new Vector3(tempPos.x, tempPos.y, 0);
                    (_parentBtn.transform as RectTransform)!.anchoredPosition3D = tempPos;
                    // The moved object takes buttonRoot's layer so it renders with the tutorial
                    // buttons.
                    this.SetToLayer(_parentBtn.transform, buttonRoot.gameObject.layer);

                    //获取动画组件
                    preParticle.Clear();
                    var rens = preObject.GetComponentsInChildren<SortRendererOrder>();
                    foreach (var item in rens)
                    {
                        item.enabled = false;
                    }
                    //设置特效层级
                    var nowCanvas = preObject.GetComponentInParent<Canvas>();
                    var nowOrder = nowCanvas.sortingOrder;
                    var particles = preObject.GetComponentsInChildren<ParticleSystem>();
                    foreach (var item in particles)
                    {
                        var r = item.GetComponent<Renderer>();
                        preParticle[item.name] = r.sortingLayerID;
                        preParticleOrder[item.name] = r.sortingOrder;
                        r.sortingLayerID = 0;
                        // Shifts each particle order by the canvas difference and moves it to the
                        // default sorting layer (ID 0). Order 5 under an old canvas at 10 and a
                        // new one at 100 becomes 95.
                        r.sortingOrder = r.sortingOrder - preOrder + nowOrder;
                    }
                }
                else
                {
                    // The copy has the real object's components but no temp button yet, and the
                    // original stays where it is.
                    _parentBtn = Instantiate(obj.gameObject, buttonRoot);
                }

                // A step without a dialog dims like one whose dialog is hidden.
                if (useMaskT && (_stepData.dialog == null || !_stepData.dialog.showDialog))
                {
                    // With useMaskT true, steps with no dialog or a hidden dialog dim through the
                    // black image.
                    Image image = BlackImage.GetComponent<Image>();
                    if (image)
                    {
                        image.color = new Color(0f, 0f, 0f, _stepData.mask_transparent);
                    }
                }

                // Marker nodes are only adjusted on copies; a moved real object is left untouched.
                if (_parentBtn && !move)
                {
                    HideNoTutorialNode(_parentBtn.transform);
                }
                // Only the root of the highlight is put on buttonRoot's layer here.
                _parentBtn.layer = buttonRoot.gameObject.layer;

                // The temp button is an almost invisible Image (alpha 2/255) sized like the target
                // and centred on it. Being the last child, it is drawn on top and receives the
                // raycast before the highlight's own controls.
                GameObject clone = new GameObject("tempBtn");
                clone.transform.parent = _parentBtn.transform;
                clone.transform.localScale = Vector3.one;
                clone.AddComponent<Image>().color = new Color(1, 1, 1, (1 / 255f) * 2);
                RectTransform tempBtnTrans = clone.transform.rectTransform();
                tempBtnTrans.sizeDelta = obj.transform.rectTransform().sizeDelta;
                tempBtnTrans.anchoredPosition3D = Vector3.zero;
                var cloneBtn = clone.AddComponent<Button>();
                // Direct children scaled to zero, for example by a hidden state, are reset to one
                // so they show in the highlight.
                foreach (Transform t in _parentBtn.transform)
                {
                    if (t.transform.localScale == Vector3.zero)
                    {
                        t.transform.localScale = Vector3.one;
                    }
                }

                if (move)
                {
                    tempAddBtn = clone;
                }
                // A Slider inside the highlight is hidden.
                var slider = _parentBtn.GetComponentInChildren<Slider>();
                if (slider != null)
                {
                    slider.gameObject.SetActive(false);
                }
                //调整父挡板缩放
                var rs = arrow.ui_obj.Split(';');
                // A ui_obj of "path;sx;sy" scales buttonRoot by sx and sy; any other shape resets
                // the scale to one. float.Parse follows the current culture and throws on text it
                // cannot parse.
                if (rs.Length == 3)
                {
                    var scale_x = float.Parse(rs[1]);
                    var scale_y = float.Parse(rs[2]);
                    buttonRoot.localScale = new Vector3(scale_x, scale_y, 1);
                }
                else
                {
                    buttonRoot.localScale = Vector3.one;
                }
                RectTransform maskObjTrans = null;
                //添加裁切遮罩
                if (arrow.mask_scale_x != 0)
                {
                    // A cut-out mask image is created only when mask_scale_x is nonzero; it is
                    // positioned and scaled in the follower below.
                    GameObject maskObj = Instantiate(ImagePrefab, ImageRoot);
                    maskObjTrans = maskObj.transform as RectTransform;
                    maskObj.SetActive(true);
                }

                RectTransform btnTrans = _parentBtn.transform as RectTransform;

                //添加引导手
                if (_stepData.oTutorialHand != null && _stepData.oTutorialHand.autoTrackButton)
                {
                    // autoTrackButton points the hand at the highlight itself through
                    // TutorialCamera.
                    StartCoroutine(ShowHandle(_parentBtn.transform, TutorialCamera));
                }

                //计算偏移
                if (!move)
                {
                    // Copies get a per-frame follower: the original's screen point is converted
                    // into buttonRoot space through TutorialCamera, and its rect layout and scale
                    // are copied. A moved object is the original itself, so it needs no follower.
                    UpdateTutorialPos += () =>
                    {
                        if (cam && trans)
                        {
                            Vector3 btnScreenPoint = RectTransformUtility.WorldToScreenPoint(cam, trans.position);
                            CopyRectTransform(trans, btnTrans);
                            Vector2 btnWorldPoint;
                            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                                btnTrans.parent as RectTransform, btnScreenPoint, TutorialCamera,
                                out btnWorldPoint);
                            btnTrans.anchoredPosition3D = btnWorldPoint;
                            // The cut-out mask sits at the button's world position plus its own
                            // anchored offsets, scaled by mask_scale_x and mask_scale_y.
                            if (maskObjTrans != null)
                            {
                                maskObjTrans.position = btnTrans.transform.position;
                                Vector3 localPos = maskObjTrans.anchoredPosition3D;
                                localPos.x += arrow.mask_offset_x;
                                localPos.y += arrow.mask_offset_y;
                                localPos.z = 0;
                                maskObjTrans.anchoredPosition3D = localPos;

                                if (arrow != null)
                                {
                                    maskObjTrans.localScale = new Vector3(arrow.mask_scale_x, arrow.mask_scale_y, 1);
                                }
                            }
                        }
                    };
                    UpdateTutorialPos();
                }

                //绑定事件
                if (cloneBtn)
                {
                    // Remembered so the finish handlers can remove this button's listeners.
                    listeningTempBtn = cloneBtn;

                    cloneBtn.onClick.AddListener(() =>
                    {
                        BlackImage.SetActive(true);
                        switch (_stepData.finish_type)
                        {
                            // These five finish types only forward the click to the real button
                            // and leave the step running; their message handlers advance it.
                            case ETutorialStepFinishType.TS_NPC_Enter:
                            case ETutorialStepFinishType.TS_NPC_Manually:
                            case ETutorialStepFinishType.TS_UI_DialogueClose:
                            case ETutorialStepFinishType.TS_NPC_PlayBuyAnimation:
                            case ETutorialStepFinishType.TS_UI_Return:
                                {
                                    if (btn != null)
                                        btn.onClick.Invoke();
                                }
                                break;
                            // Other finish types unlock the current NPC, drop all trackers, click
                            // the real button and make sure it is active, then disable the temp
                            // button and advance the step.
                            default:
                                {
                                    TutorialModule tutorialModle = ZalvaNor.Game.Game.Instance.GetModule<TutorialModule>();
                                    if (tutorialModle.currentNPC != null)
                                    {
                                        Messenger.Broadcast("MN_Tutorial_UnLockNPC", new List<ZalvaNor.Game.NPCBase>()
                                        {
                                            tutorialModle.currentNPC
                                        });
                                    }
                                    ClearUpdate();
                                    if (btn != null)
                                    {
                                        btn.onClick.Invoke();
                                        btn.gameObject.SetActive(true);
                                    }

                                    // The temp button is disabled and cleared before advancing, so
                                    // a repeated click cannot run this twice.
                                    cloneBtn.interactable = false;
                                    cloneBtn.onClick.RemoveAllListeners();

                                    UpdateTutorialPos = null;
                                    UpdateHandlePos = null;

                                    Messenger.Broadcast(MessageName.MN_TUTORIAL_NEXTSTEP);
                                }
                                break;

                        }
                    });

                    PassEvents(cloneBtn, btn);
                }
                _parentBtn.SetActive(true);
            }
            else
            {
                //自动克隆出模仿物体
                var clone = Instantiate(obj, BgRoot);
                // The display copy is built like those in DelayShowUnlockObj: alpha forced to 1,
                // Tutorial layer, event handlers, Canvas and GraphicRaycaster removed.
                if (clone.GetComponent<CanvasGroup>())
                {
                    clone.GetComponent<CanvasGroup>().alpha = 1f;
                }
                var trs = clone.GetComponentsInChildren<RectTransform>();

                foreach (var item in trs)
                {
                    var tf = item;
                    tf.gameObject.layer = LayerMask.NameToLayer("Tutorial");
                    var cps = tf.GetComponents<Component>();
                    foreach (var cp in cps)
                    {
                        if (cp is IEventSystemHandler)
                        {
                            ADebug.Log("Tutorial", "Destroy component {0}", cp);
                            Destroy(cp);
                        }
                    }
                }

                var gc = clone.GetComponent<GraphicRaycaster>();
                var c = clone.GetComponent<Canvas>();
                if (gc != null)
                {
                    Destroy(gc);
                }
                if (c != null)
                {
                    Destroy(c);
                }
                var unlockObjTrans = clone.transform as RectTransform;

                var unLock = obj.transform as RectTransform;

                // The follower reads cam and the original's rect each frame and places the copy in
                // TutorialCamera space with z flattened.
                UpdateUnLock += () =>
                {
                    unlockObjTrans!.localScale = unLock!.localScale;
                    Vector3 screenPoint = RectTransformUtility.WorldToScreenPoint(cam, unLock!.position);

                    var worldPos = TutorialCamera.ScreenToWorldPoint(screenPoint);
                    worldPos.z = 0;
                    unlockObjTrans!.position = worldPos;

                    var p = unlockObjTrans.anchoredPosition3D;
                    p.z = 0;
                    unlockObjTrans.anchoredPosition3D = p;
                };
                UpdateUnLock();
            }
        }

        /// <summary>
        /// Temp button created for a moved object, destroyed by ClearOnStart.
        /// </summary>
        GameObject tempAddBtn;

        /// <summary>
        /// True while a real UI object sits under buttonRoot; ClearOnStart resets it after
        /// restoring the object.
        /// </summary>
        private bool move;

        /// <summary>
        /// The moved real object, restored by ClearOnStart.
        /// </summary>
        GameObject preObject;

        /// <summary>
        /// Original parent of the moved object.
        /// </summary>
        private Transform prePathParent;

        /// <summary>
        /// Original anchored position of the moved object.
        /// </summary>
        private Vector3 prePos;

        /// <summary>
        /// Original layer of the moved object, applied to its whole hierarchy on restore.
        /// </summary>
        private LayerMask preUILayerMask;

        private void PassEvents(Button src, Button des)
        {
            if (src)
            {
                if (des)
                {
                }
            }
        }

        /// <summary>
        /// A source anchored to stretch over its whole parent (anchors within 0.00001 of 0,0 and
        /// 1,1) keeps stretch anchors; any other anchoring becomes centre anchors. Size delta,
        /// pivot and local scale are copied in both cases.
        /// </summary>
        private void CopyRectTransform(RectTransform from, RectTransform to)
        {
            float epsilon = 0.00001f;
            if (Mathf.Abs(from.anchorMin.x) <= epsilon && Mathf.Abs(from.anchorMin.y) <= epsilon
                                                       && Mathf.Abs(1 - from.anchorMax.x) <= epsilon &&
                                                       Mathf.Abs(1 - from.anchorMax.y) <= epsilon)
            {
                to.sizeDelta = from.sizeDelta;
                to.pivot = from.pivot;
                to.anchorMin = Vector2.zero;
                to.anchorMax = Vector2.one;
            }
            else
            {
                // With centre anchors the size delta is the full size, so a target anchored at a
                // corner keeps its size but is re-anchored at the centre.
                to.anchorMin = new Vector2(0.5f, 0.5f);
                to.anchorMax = new Vector2(0.5f, 0.5f);
                to.sizeDelta = from.sizeDelta;
                to.pivot = from.pivot;
            }

            to.localScale = from.localScale;
        }

        /// <summary>
        /// 创建新的遮罩
        /// </summary>
        public void CreateSpriteMask(Transform target, EventTrigger trigger = null, OTutorialCells tutorialCell = null)
        {
            // Highlights a scene object. It copies the target camera into the tutorial, mask and
            // trigger cameras, converts the target into TutorialCamera space and either builds a
            // clickable trigger copy or places a sprite mask.
            if (target == null)
            {
                return;
            }

            if (DisplayMaskImage != null && _stepData != null)
            {
                Color c = DisplayMaskImage.color;
                c.a = 0;
                DisplayMaskImage.color = c;
                c.a = (_stepData.mask_transparent);
                DisplayMaskImage.color = c;
            }

            DisplayMaskImageForUI.gameObject.SetActive(false);

            // Locked steps show the scene mask; otherwise the block image is hidden so the scene
            // stays usable.
            if (StepData != null && StepData.isLocked)
            {
                DisplayMaskImage.gameObject.SetActive(true);
            }
            else
            {
                BlockImage.SetActive(false);
            }

            // The camera is picked from the target's layer and must exist, since its parameters
            // are copied next.
            var cam = GetCamOfGameObject(target.gameObject);

            CopyCameraParam(cam, this.TutorialCamera);
            CopyCameraParam(cam, this.MaskCamera);
            CopyCameraParam(cam, TriggerCamera);

            var p = cam.WorldToViewportPoint(target.position);
            var localMatrix = cam.worldToCameraMatrix;

            // The position goes into the source camera's space and back out through
            // TutorialCamera, whose position was just copied from the source camera.
            var localPos = localMatrix.MultiplyPoint(target.position);

            var scale = target.lossyScale;
            var cameraToWorld = TutorialCamera.cameraToWorldMatrix;

            Vector3 worldPos = cameraToWorld.MultiplyPoint(localPos);

            if (trigger != null)
            {
                BlackImage.SetActive(false);
                // The trigger gets the target's scale and rotation and a copy of its polygon
                // points, so trigger must carry a PolygonCollider2D.
                GameObject triggerObj = Instantiate(triggerPrefab, triggerRoot);
                triggerObj.SetActive(true);
                triggerObj.transform.position = worldPos;
                triggerObj.transform.localScale = scale;
                triggerObj.transform.rotation = target.rotation;

                // 克隆碰撞盒子
                PolygonCollider2D collider = trigger.GetComponent<PolygonCollider2D>();

                var cloneCollider = triggerObj.AddComponent<PolygonCollider2D>();
                cloneCollider.points = collider.points;

                // 克隆触发器
                EventTrigger cloneTrigger = triggerObj.AddComponent<EventTrigger>();
                // Copy Trigger From Orignal
                cloneTrigger.triggers = new List<EventTrigger.Entry>();
                // The original entries are copied into a new list, so adding the click entry below
                // does not change the original trigger.
                cloneTrigger.triggers.AddRange(trigger.triggers);


                // A click restores the black image, clears the step's highlights and advances only
                // TS_UIClick steps.
                EventTrigger.Entry tmpEvent = new EventTrigger.Entry();
                tmpEvent.eventID = EventTriggerType.PointerClick;
                tmpEvent.callback.AddListener((a) =>
                {
                    BlackImage.SetActive(true);
                    ClearMask();
                    if (_stepData != null && _stepData.finish_type == ETutorialStepFinishType.TS_UIClick)
                    {
                        Messenger.Broadcast(MessageName.MN_TUTORIAL_NEXTSTEP);
                    }
                });
                var slider = triggerObj.GetComponentInChildren<Slider>();
                if (slider != null)
                {
                    slider.gameObject.SetActive(false);
                }

                cloneTrigger.triggers.Add(tmpEvent);

                // Each frame the trigger follows the target, offset 3 units down and scaled by 5
                // times the target's lossy scale; this replaces the first placement above.
                UpdateTutorialPos += () =>
                {
                    var localMatrix = cam.worldToCameraMatrix;
                    var localPos = localMatrix.MultiplyPoint(target.position);

                    TriggerCamera.orthographicSize = cam.orthographicSize;

                    var cameraToWorld = TutorialCamera.cameraToWorldMatrix;

                    Vector3 worldPos = cameraToWorld.MultiplyPoint(localPos);
                    triggerObj.transform.position = new Vector3(worldPos.x, worldPos.y - 3f, worldPos.z);
                    triggerObj.transform.localScale = target.lossyScale * 5f;
                    triggerObj.transform.rotation = target.rotation;
                };
                UpdateTutorialPos();
                return;
            }

            var spriteMask = Instantiate(this.SpritePrefab, SpriteRoot);
            var maskSpriteRender = spriteMask.GetComponent<SpriteRenderer>();
            // Only the rotation follows the target: the position and scale are computed once, so a
            // mask for a moving target stays where it started.
            UpdateTutorialPos += () =>
                {
                    maskSpriteRender.transform.rotation = target.rotation;
                    // Without cell data the mask uses the target's own position and scale; with
                    // it, the cell scale and offset are used.
                    if (tutorialCell == null)
                    {
                        maskSpriteRender.transform.position = worldPos;//场景内物体应用各自位置
                        maskSpriteRender.transform.localScale = scale;
                        return;
                    }

                    maskSpriteRender.transform.localScale = new Vector3(tutorialCell.cell_scale_x, tutorialCell.cell_scale_y, 1);
                    maskSpriteRender.transform.position = worldPos + (new Vector3(tutorialCell.cell_offset_x, tutorialCell.cell_offset_y));
                };

            UpdateTutorialPos();

            spriteMask.SetActive(true);
        }

        /// <summary>
        /// Copies position and the orthographic and clip settings but not rotation or projection
        /// type, so the cameras are assumed to share those.
        /// </summary>
        private void CopyCameraParam(Camera from, Camera to)
        {
            to.transform.position = from.transform.position;
            to.orthographicSize = from.orthographicSize;
            to.aspect = from.aspect;
            to.nearClipPlane = from.nearClipPlane;
            to.farClipPlane = from.farClipPlane;
        }

        /// <summary>
        /// Marks the tutorial skipped on the view and the module, hides the skip button and asks
        /// the module to stop within 0.5 s.
        /// </summary>
        public void SkipBtnClick()
        {
            isClickSkip = true;
            ZalvaNor.Game.Game.Instance.GetModule<TutorialModule>().isSkip = true;
            SkipBtn.gameObject.SetActive(false);
            ZalvaNor.Game.Game.Instance.GetModule<TutorialModule>().Stop(0.5f);
        }

        /// <summary>
        /// Static, so shared by every TutorialView. DelayShowArrows creates arrow objects only when
        /// it is set.
        /// </summary>
        private static GameObject s_arrowPrefab;
    }
}
