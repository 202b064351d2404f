/*
 * Plays a sprite-sequence animation on the attached Image by loading frames from a SpriteAtlas and
 * swapping them on a timer. Init loads the frames and parks the clip on finishFrame. Update then
 * advances one frame each time more than 1/m_Speed seconds have passed, wrapping when m_Loop is
 * set. StartShow replays a non-looping clip for a set number of extra passes and invokes a
 * callback at the end. Init must have run, from Start or a caller, before StartShow, because
 * StartShow and Update read the loaded frame list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

namespace Framework.UI
{
    /// <summary>
    /// 基于Image的动画播放
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class UIFrameAnimation : MonoBehaviour
    {
        public string m_Atlas;                      //单序列帧动画文件夹名
        public string m_Prefix;                     //帧文件名前缀
        public int m_FrameCount;                    //帧数
        public bool m_Loop;                         //是否循环播放
        public int m_Speed = 10;                    //每秒多少帧
        public SpriteAtlas spriteAtlas;             //图集
        /// <summary>
        /// Index of the sprite shown when the clip is idle or finished; a looping clip also resumes
        /// from this index after FinishState.
        /// </summary>
        public int finishFrame = 1;                 //动画播放完毕帧
        public string _AtlasPrefix = "Rattle_";     //图集中文件前缀
        
        private Image _Image;                       //图片组件
        private int _CurIndex;                      //当前帧序号
        private float _Rate;                        //帧间隔
        private List<Sprite> _Sprites;              //帧列表
        private float _DeltaTime = 0f;              //播放计时器     

        /// <summary>
        /// Extra passes requested by StartShow beyond the first; _currentLoop counts the ones
        /// already played.
        /// </summary>
        private int _loopCount = 0;
        private int _currentLoop = 0;
        private Action _finishCallBack;
        void Awake()
        {
            _Image = GetComponent<Image>();
        }

        void Start()
        {
            _CurIndex = finishFrame;
            Init(m_Atlas, m_Prefix, m_FrameCount, m_Loop, m_Speed);
        }

        /// <summary>
        /// StartShow(2, cb) plays the clip three times: after each of the first two passes
        /// _currentLoop (0, then 1) is below 2, so the index rewinds; after the third pass cb runs
        /// and the clip is parked again. FinishState runs first and _CurIndex is reset after it,
        /// since FinishState would otherwise leave the index parked past the end.
        /// </summary>
        public void StartShow(int loopCount, Action finishCallBack)
        {
            FinishState();
            _currentLoop = 0;
            _finishCallBack = finishCallBack;
            _loopCount = loopCount;
            _CurIndex = 0;
        }

        public void Init(string atlas, string prefix, int frameCount, bool loop, int speed)
        {
            if(_Image == null)
            {
                _Image = GetComponent<Image>();
            }
            _CurIndex = 0;
            _DeltaTime = 0f;
            m_Speed = speed;
            m_Atlas = atlas;
            m_Prefix = prefix;
            m_FrameCount = frameCount;
            m_Loop = loop;

            // Seconds per frame, e.g. m_Speed 10 gives 0.1.
            _Rate = 1f / m_Speed;
            _Sprites = new List<Sprite>();
            for (int i = 0; i < m_FrameCount; i++)
            {
                // Frame names use _AtlasPrefix, not m_Prefix, so with the default frame 3 is
                // "Rattle_3". Missing frames are skipped, and the clip then plays the frames found.
                string s = _AtlasPrefix + i;
                if (GetSprite(s))
                {
                    _Sprites.Add(GetSprite(s));
                }
            }
            // The count is replaced by the number of frames actually found, so Update wraps and
            // stops on the loaded list.
            m_FrameCount = _Sprites.Count;

            _Image.sprite = _Sprites[0];
            _Image.SetNativeSize();

            FinishState();
        }

        void Update()
        {
            _DeltaTime += Time.deltaTime;
            if (_CurIndex < m_FrameCount || m_Loop)
            {
                _CurIndex %= m_FrameCount;
                // _DeltaTime is reset to zero rather than reduced by _Rate, so leftover time is
                // dropped and the real rate is at most m_Speed frames per second.
                if (_DeltaTime > _Rate)
                {
                    _DeltaTime = 0f;
                    _Image.sprite = _Sprites[_CurIndex];
                    _Image.SetNativeSize();
                    ++_CurIndex;

                    if (!m_Loop)
                    {
                        if (_CurIndex >= m_FrameCount)
                        {
                            if (_currentLoop < _loopCount)
                            {
                                _currentLoop++;
                                _CurIndex = 0;
                            }
                            else
                            {
                                _finishCallBack?.Invoke();
                                FinishState();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when no atlas is assigned, which the check in Init treats as a missing
        /// frame.
        /// </summary>
        public Sprite GetSprite(string name)
        {
            if (spriteAtlas != null)
            {
                return spriteAtlas.GetSprite(name);
            }

            return default(Sprite);
        }

        private void FinishState()
        {
            // A non-looping clip is parked past its last frame, so Update waits for StartShow.
            _CurIndex = m_Loop ? finishFrame : m_FrameCount;
            _Image.sprite = _Sprites[finishFrame];
        }

        private void OnDestroy()
        {
            // Releases the callback reference held since StartShow.
            _finishCallBack = null;
        }
    }
}
