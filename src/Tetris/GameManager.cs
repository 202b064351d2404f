using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Tetris
{
    /// <summary>
    /// Runs a round of the mini-game: starts it on ENTER_PLAY_STATE, counts its time, brings the
    /// pieces and reports the end once through OnGameFinish. NPCModule sets tryTime, totalTime and
    /// OnGameFinish right after instantiating the prefab, so none of them is reset here.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        public int tryTime;

        /// <summary>
        /// Length of a round in seconds.
        /// </summary>
        public float totalTime;

        /// <summary>
        /// (bTimeUp, bReturnClick, tryTimes, score). Time up gives (true, false), the close button
        /// (false, true) and a full board (false, false).
        /// </summary>
        public Action<bool, bool, int, int> OnGameFinish;

        /// <summary>
        /// The falling piece; null while none is falling.
        /// </summary>
        public Shape currentShape;

        private EventManager m_eventMgr;

        private PlayPanel m_playPanel;

        private float m_elapsed = 0f;

        private bool m_bPlaying = false;

        private bool m_bBoardFull = false;

        private void Awake()
        {
            Singleton<GameManager>.Bind(this);
            // Each copy of the game has its own events, so no listener outlives it.
            m_eventMgr = new EventManager();
            Singleton<EventManager>.Bind(m_eventMgr);
            m_eventMgr.Listen(UIEvent.ENTER_PLAY_STATE, OnEnterPlayState, this);
        }

        private void OnDestroy()
        {
            Singleton<GameManager>.Unbind(this);
            Singleton<EventManager>.Unbind(m_eventMgr);
        }

        /// <summary>
        /// true: a new game (empty board, score 0). false: the extra minute after TryAgain, which
        /// keeps the score and the board, unless the board was full. The time starts again on both.
        /// </summary>
        private void OnEnterPlayState(object arg)
        {
            bool bNewGame = (bool)arg;
            ClearShape();
            m_elapsed = 0f;

            if (m_playPanel == null)
            {
                m_playPanel = GetComponentInParent<TetrisGame>().GetComponentInChildren<PlayPanel>(true);
            }
            // Resets the warning and the best score, and listens for the score.
            m_playPanel.InitPlayPanel();

            Model model = Singleton<Controller>.Instance.model;
            if (bNewGame)
            {
                model.ClearData();
            }
            else if (m_bBoardFull)
            {
                model.ClearBoard();
            }
            m_bBoardFull = false;

            m_bPlaying = true;
            SpawnShape();
        }

        private void Update()
        {
            if (!m_bPlaying)
            {
                return;
            }

            m_elapsed += Time.deltaTime;
            if (m_elapsed >= totalTime)
            {
                m_elapsed = totalTime;
                GameTimeout(true, false);
            }
        }

        /// <summary>
        /// The part of the round that has passed, 0 to 1. It stays where it is between rounds.
        /// </summary>
        public float GetCountDownPercentage()
        {
            if (totalTime <= 0f)
            {
                return 0f;
            }
            return Math.Min(1f, m_elapsed / totalTime);
        }

        /// <summary>
        /// Ends the round and reports it. Only a round in play ends, so it is reported once.
        /// </summary>
        public void GameTimeout(bool bTimeUp, bool bReturnClick)
        {
            if (!m_bPlaying)
            {
                return;
            }
            m_bPlaying = false;
            ClearShape();

            int score = Singleton<Controller>.Instance.model.GetScoreInfo()[1];
            // The callback hides the whole game, so nothing follows it.
            OnGameFinish?.Invoke(bTimeUp, bReturnClick, tryTime, score);
        }

        /// <summary>
        /// Called by the piece once it has locked into the board.
        /// </summary>
        public void OnShapeLanded(Shape shape)
        {
            if (currentShape == shape)
            {
                currentShape = null;
            }
            Destroy(shape.gameObject);

            if (m_bPlaying)
            {
                SpawnShape();
            }
        }

        private void SpawnShape()
        {
            GameObject obj = new GameObject("Shape");
            obj.transform.SetParent(transform, false);
            Shape shape = obj.AddComponent<Shape>();
            if (!shape.Init(this, Singleton<Controller>.Instance.model, Random.Range(0, Model.ShapeCount)))
            {
                // No room for a new piece: the board is full and the round ends.
                Destroy(obj);
                m_bBoardFull = true;
                GameTimeout(false, false);
                return;
            }
            currentShape = shape;
        }

        private void ClearShape()
        {
            if (currentShape != null)
            {
                currentShape.enabled = false;
                Destroy(currentShape.gameObject);
                currentShape = null;
            }
        }
    }
}
