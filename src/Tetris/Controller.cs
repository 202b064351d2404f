using UnityEngine;

namespace Tetris
{
    /// <summary>
    /// Gives the HUD and the round the board of the current copy (the same Model as
    /// TetrisGame.TetrisModel, wired in the prefab).
    /// </summary>
    public class Controller : MonoBehaviour
    {
        public Model model;

        private void Awake()
        {
            Singleton<Controller>.Bind(this);
        }

        private void OnDestroy()
        {
            Singleton<Controller>.Unbind(this);
        }
    }
}
