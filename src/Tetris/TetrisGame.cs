/*
 * Turns StartGame and RestarGame requests into an ENTER_PLAY_STATE event fired from the next
 * Update, passing true for a fresh start and false for a restart.
 */
using UnityEngine;


namespace Tetris
{
    public class TetrisGame : MonoBehaviour
    {
        public Controller TetrisController;

        public Model TetrisModel;

        public GameManager TetrisGameMgr;

        bool m_bStartGame = false;

        bool m_bRestartGame = false;

        public void StartGame()
        {
            m_bStartGame = true;
        }

        public void RestarGame()
        {
            m_bRestartGame = true;
        }

        private void Update()
        {
            // Each flag is cleared once fired, so repeated calls within one frame send one event;
            // a start set in the same frame fires before a restart.
            if (m_bStartGame == true)
            {
                Singleton<EventManager>.Instance.Fire(UIEvent.ENTER_PLAY_STATE,true);
                m_bStartGame = false;
            }

            if (m_bRestartGame == true)
            {
                Singleton<EventManager>.Instance.Fire(UIEvent.ENTER_PLAY_STATE,false);
                m_bRestartGame = false;
            }
        }
    }
}
