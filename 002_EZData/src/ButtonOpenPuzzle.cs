/*
 * Passes a button release to the assigned puzzle board's open handler and does nothing if no board
 * is assigned.
 */
using UnityEngine;

public class ButtonOpenPuzzle : ButtonCallback
{    
    [SerializeField] private PuzzleBoard m_puzzle_board;

    public override void button_up(GameObject touched_object)
    {
        if ( m_puzzle_board )
        {
            m_puzzle_board.on_open_button();
        }
    }
}
