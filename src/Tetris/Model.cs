using System;
using UnityEngine;

namespace Tetris
{
    /// <summary>
    /// The board: 10 columns by 20 rows, row 0 at the bottom. A cell holds 0 when empty, otherwise
    /// the number (type + 1) of the piece that locked there. Also keeps the round's score.
    /// </summary>
    public class Model : MonoBehaviour
    {
        public const int BoardWidth = 10;

        public const int BoardHeight = 20;

        /// <summary>
        /// The seven tetrominoes, as block offsets from the piece's pivot: I, O, T, S, Z, J, L.
        /// </summary>
        private static readonly Vector2Int[][] s_shapes = new Vector2Int[][]
        {
            new Vector2Int[] { new Vector2Int(-1, 0), new Vector2Int(0, 0), new Vector2Int(1, 0), new Vector2Int(2, 0) },
            new Vector2Int[] { new Vector2Int(0, 0), new Vector2Int(1, 0), new Vector2Int(0, 1), new Vector2Int(1, 1) },
            new Vector2Int[] { new Vector2Int(-1, 0), new Vector2Int(0, 0), new Vector2Int(1, 0), new Vector2Int(0, 1) },
            new Vector2Int[] { new Vector2Int(-1, 0), new Vector2Int(0, 0), new Vector2Int(0, 1), new Vector2Int(1, 1) },
            new Vector2Int[] { new Vector2Int(-1, 1), new Vector2Int(0, 1), new Vector2Int(0, 0), new Vector2Int(1, 0) },
            new Vector2Int[] { new Vector2Int(-1, 1), new Vector2Int(-1, 0), new Vector2Int(0, 0), new Vector2Int(1, 0) },
            new Vector2Int[] { new Vector2Int(-1, 0), new Vector2Int(0, 0), new Vector2Int(1, 0), new Vector2Int(1, 1) },
        };

        public const int ShapeCount = 7;

        /// <summary>
        /// The O piece looks the same in every rotation, so it does not turn.
        /// </summary>
        public const int ShapeO = 1;

        /// <summary>
        /// Points for the rows cleared by one piece: 1 row 100, 2 rows 300, 3 rows 500, 4 rows 800.
        /// </summary>
        private static readonly int[] s_rowScores = { 0, 100, 300, 500, 800 };

        private int[,] m_grid = new int[BoardWidth, BoardHeight];

        private int m_score = 0;

        private int m_highScore = 0;

        /// <summary>
        /// [0] = the best score (saved best or this round's, whichever is higher), [1] = this
        /// round's score. The saved best is written by NPCModule after the round, not here.
        /// </summary>
        public int[] GetScoreInfo()
        {
            return new int[] { Math.Max(m_highScore, m_score), m_score };
        }

        /// <summary>
        /// A new game: empty board, score 0, best score read again from the prefs.
        /// </summary>
        public void ClearData()
        {
            ClearBoard();
            m_score = 0;
            m_highScore = ZBS.PPE.GetInt("HighestScore", 0);
            Singleton<EventManager>.Instance.Fire(UIEvent.REFRESH_SCORE, m_score);
        }

        public void ClearBoard()
        {
            m_grid = new int[BoardWidth, BoardHeight];
        }

        /// <summary>
        /// A copy of the piece's block offsets, so the piece can turn its own.
        /// </summary>
        public Vector2Int[] GetShapeCells(int type)
        {
            return (Vector2Int[])s_shapes[type].Clone();
        }

        /// <summary>
        /// The pivot of a new piece: in the middle of the two top rows.
        /// </summary>
        public Vector2Int GetSpawnPos()
        {
            return new Vector2Int(BoardWidth / 2 - 1, BoardHeight - 2);
        }

        /// <summary>
        /// True when every block, placed at pivot (x, y), is on the board and on an empty cell.
        /// </summary>
        public bool IsValidPosition(Vector2Int[] cells, int x, int y)
        {
            for (int i = 0; i < cells.Length; i++)
            {
                int cx = x + cells[i].x;
                int cy = y + cells[i].y;
                if (cx < 0 || cx >= BoardWidth || cy < 0 || cy >= BoardHeight)
                {
                    return false;
                }
                if (m_grid[cx, cy] != 0)
                {
                    return false;
                }
            }
            return true;
        }

        public void PlaceShape(Vector2Int[] cells, int x, int y, int type)
        {
            for (int i = 0; i < cells.Length; i++)
            {
                m_grid[x + cells[i].x, y + cells[i].y] = type + 1;
            }
        }

        /// <summary>
        /// Removes every full row, moves the rows above it down, scores the rows removed and fires
        /// REFRESH_SCORE when the score changed. Returns the number of rows removed.
        /// </summary>
        public int ClearFullRows()
        {
            int cleared = 0;
            int y = 0;
            while (y < BoardHeight)
            {
                if (IsRowFull(y))
                {
                    RemoveRow(y);
                    cleared++;
                    // The row above has moved into y, so y is checked again.
                }
                else
                {
                    y++;
                }
            }

            if (cleared > 0)
            {
                m_score += s_rowScores[cleared];
                Singleton<EventManager>.Instance.Fire(UIEvent.REFRESH_SCORE, m_score);
            }
            return cleared;
        }

        private bool IsRowFull(int y)
        {
            for (int x = 0; x < BoardWidth; x++)
            {
                if (m_grid[x, y] == 0)
                {
                    return false;
                }
            }
            return true;
        }

        private void RemoveRow(int row)
        {
            for (int y = row; y < BoardHeight - 1; y++)
            {
                for (int x = 0; x < BoardWidth; x++)
                {
                    m_grid[x, y] = m_grid[x, y + 1];
                }
            }
            for (int x = 0; x < BoardWidth; x++)
            {
                m_grid[x, BoardHeight - 1] = 0;
            }
        }
    }
}
