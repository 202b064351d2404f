using UnityEngine;

namespace Tetris
{
    /// <summary>
    /// The falling piece. It drops one row per step, much faster while sped up; a move that the
    /// board does not allow is refused. When it cannot drop any further it locks into the board,
    /// the full rows are cleared and GameManager brings the next piece.
    /// </summary>
    public class Shape : MonoBehaviour
    {
        /// <summary>
        /// 每下落一格的间隔（秒）
        /// </summary>
        private const float FallInterval = 0.8f;

        /// <summary>
        /// 按住加速时的间隔（秒）
        /// </summary>
        private const float SpeedUpInterval = 0.05f;

        private GameManager m_gameMgr;

        private Model m_model;

        private int m_type;

        /// <summary>
        /// Block offsets from the pivot, turned by RotateShape.
        /// </summary>
        private Vector2Int[] m_cells;

        /// <summary>
        /// The pivot's cell on the board.
        /// </summary>
        private Vector2Int m_pos;

        private bool m_bSpeedUp = false;

        private float m_fallTimer = 0f;

        /// <summary>
        /// Puts the piece at the spawn point. False when the spawn cells are taken: the board is
        /// full.
        /// </summary>
        public bool Init(GameManager gameMgr, Model model, int type)
        {
            m_gameMgr = gameMgr;
            m_model = model;
            m_type = type;
            m_cells = model.GetShapeCells(type);
            m_pos = model.GetSpawnPos();
            return m_model.IsValidPosition(m_cells, m_pos.x, m_pos.y);
        }

        public void StepLeft()
        {
            TryMove(-1, 0);
        }

        public void StepRight()
        {
            TryMove(1, 0);
        }

        /// <summary>
        /// Turns the piece a quarter clockwise about its pivot, unless a block would leave the
        /// board or hit a locked block.
        /// </summary>
        public void RotateShape()
        {
            if (m_type == Model.ShapeO)
            {
                return;
            }

            Vector2Int[] rotated = new Vector2Int[m_cells.Length];
            for (int i = 0; i < m_cells.Length; i++)
            {
                rotated[i] = new Vector2Int(m_cells[i].y, -m_cells[i].x);
            }

            if (m_model.IsValidPosition(rotated, m_pos.x, m_pos.y))
            {
                m_cells = rotated;
            }
        }

        public void SetSpeedUpStatus(bool on)
        {
            m_bSpeedUp = on;
        }

        private bool TryMove(int dx, int dy)
        {
            if (!m_model.IsValidPosition(m_cells, m_pos.x + dx, m_pos.y + dy))
            {
                return false;
            }
            m_pos = new Vector2Int(m_pos.x + dx, m_pos.y + dy);
            return true;
        }

        private void Update()
        {
            m_fallTimer += Time.deltaTime;
            float interval = m_bSpeedUp ? SpeedUpInterval : FallInterval;
            if (m_fallTimer < interval)
            {
                return;
            }
            m_fallTimer = 0f;

            if (!TryMove(0, -1))
            {
                Land();
            }
        }

        private void Land()
        {
            enabled = false;
            m_model.PlaceShape(m_cells, m_pos.x, m_pos.y, m_type);
            m_model.ClearFullRows();
            m_gameMgr.OnShapeLanded(this);
        }
    }
}
