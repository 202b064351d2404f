/*
 * Runs the in-game HUD. It routes the left, right, rotate, hold-to-drop and rocket controls to the
 * piece GameManager is moving, shows the current and saved high score, and drives the countdown
 * slider. Init, called from Start, wires the controls. InitPlayPanel reloads the high score,
 * clears the low-time warning and subscribes to REFRESH_SCORE, so that OnScoreUpdated follows the
 * model's score. Each frame, Update mirrors the countdown and switches the bars and clock to their
 * warning look once per round.
 */
using Ohayoo.RDCenter.Base.Runtime;
using UnityEngine;
using UnityEngine.UI;

namespace Tetris
{
    public class PlayPanel : BasePanel
    {
        [SerializeField] public Text currentScoreText;

        [SerializeField] public Text highScoreText;

        [SerializeField] public Slider countDown;

        public Button leftButton;

        public Button rightButton;

        public Button upButton;

        public LongPressButton downButton;

        public Button rocketButton;
        
        public GameObject yellowBar;
        
        public GameObject redBar;
        
        public GameObject clockAnim;
        
        public GameObject clockNormal;

        private DG.Tweening.Sequence mScoreSequence;

        /// <summary>
        /// Set when the low-time warning is shown, so Update switches the bars only once;
        /// InitPlayPanel clears it.
        /// </summary>
        private bool bShowRemind = false;

        private int mOldScore = 0;

        private void Start()
        {
            Init();
        }

        public void InitPlayPanel()
        {
            InitScoreText();
            ResetRemind();
            Singleton<EventManager>.Instance.Listen(UIEvent.REFRESH_SCORE, OnScoreUpdated, null);
        }

        public override BasePanel Show()
        {
            return this;
        }

        public override void Init()
        {
            panelType = PanelType.PanelPlay;
            // Every control checks currentShape first and does nothing while it is null.
            leftButton.onClick.AddListener(() => 
            {
                if(Singleton<GameManager>.Instance.currentShape != null)
                {
                    Singleton<GameManager>.Instance.currentShape.StepLeft();
                }
            });
            rightButton.onClick.AddListener(() => 
            {
                if(Singleton<GameManager>.Instance.currentShape != null)
                {
                    Singleton<GameManager>.Instance.currentShape.StepRight();
                }
            });
            upButton.onClick.AddListener(() => 
            {
                if(Singleton<GameManager>.Instance.currentShape != null)
                {
                    Singleton<GameManager>.Instance.currentShape.RotateShape();
                }
            });

            // Holding the down button speeds the piece up while the pointer stays down; releasing
            // it turns the speed-up back off.
            downButton.onPointerDown = () => 
            {
                if(Singleton<GameManager>.Instance.currentShape != null)
                {
                    Singleton<GameManager>.Instance.currentShape.SetSpeedUpStatus(true);
                }
            };
            downButton.onPointerUp = () =>
            {
                if(Singleton<GameManager>.Instance.currentShape != null)
                {
                    Singleton<GameManager>.Instance.currentShape.SetSpeedUpStatus(false);
                }
            };
            
            // The rocket sends the piece down at full speed until it lands; the next piece falls
            // at the normal pace again.
            rocketButton.onClick.AddListener(() => 
            {
                if(Singleton<GameManager>.Instance.currentShape != null)
                {
                    Singleton<GameManager>.Instance.currentShape.SetSpeedUpStatus(true);
                }
            });

            currentScoreText.text = "0";
        }

        private void InitScoreText()
        {
            // The high score is the saved int under "HighestScore", with 0 when none is stored.
            int highestScore = ZBS.PPE.GetInt("HighestScore", 0);
            highScoreText.text = highestScore.ToString();
        }

        public override void Hide()
        {
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }

        public override void Destroy()
        {
            
        }

        private void Update()
        {
            // The slider shows 1 minus GetCountDownPercentage: a percentage of 0.75 gives 0.25,
            // which is at or below 0.30 and triggers the warning.
            float value = 1 - Singleton<GameManager>.Instance.GetCountDownPercentage();
            if (!bShowRemind && value <= 0.30f)
            {
                OnRemind();
            }

            countDown.value = value;
        }

        private void ResetRemind()
        {
            bShowRemind = false;
            yellowBar.SetActive(true);
            redBar.SetActive(false);
            clockAnim.SetActive(false);
            clockNormal.SetActive(true);
        }
        
        private void OnRemind()
        {
            bShowRemind = true;
            yellowBar.SetActive(false);
            redBar.SetActive(true);
            clockAnim.SetActive(true);
            clockNormal.SetActive(false);
        }

        public void OnScoreUpdated(object arg)
        {
            // Only the second entry of the model's score array is shown; a null or empty array
            // leaves the text unchanged.
            int[] scores = Singleton<Controller>.Instance.model.GetScoreInfo();
            if (scores == null || scores.Length == 0)
            {
                return;
            }

            mOldScore = scores[1];
            currentScoreText.text = scores[1].ToString();
        }

        public void OnCloseBtnClick()
        {
            // Closing hands the round to GameManager.GameTimeout instead of hiding the panel
            // directly.
            Singleton<GameManager>.Instance.GameTimeout(false, true);
        }
    }

}
