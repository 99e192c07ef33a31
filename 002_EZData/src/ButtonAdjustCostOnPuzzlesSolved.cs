/*
 * When the button is released, sets one puzzle board's unlock cost by whether every board in a
 * list is complete, and can price the solved case from the player's current dollars.
 */
using UnityEngine;

public class ButtonAdjustCostOnPuzzlesSolved : ButtonCallback
{   
    [SerializeField] private PuzzleBoard m_puzzle_board_to_price;
    [SerializeField] private PuzzleBoard[] m_puzzle_boards;
    [SerializeField] private int m_cost_if_unsolved = 10;
    [SerializeField] private int m_cost_if_solved = 5;
    [SerializeField] private bool m_multiple_of_five_under_curr_dollars = true;

    public override void button_up(GameObject touched_object)
    {
        // A null list leaves this true, as does an empty one, so the solved price applies.
        bool all_boards_solved = true;
        if ( m_puzzle_boards != null )
        {
            foreach ( PuzzleBoard board in m_puzzle_boards )
            {
                if ( board.is_puzzle_board_complete() == false )
                {
                    all_boards_solved = false;
                    break;
                }
            }
        }

        int new_cost = m_cost_if_unsolved;
        if ( all_boards_solved )
        {
            new_cost = m_cost_if_solved;
            if ( m_multiple_of_five_under_curr_dollars )
            {
                // Rounds dollars down to a multiple of five, capped at the unsolved cost, and
                // replaces the solved cost. With the default cost of 10: 23 dollars gives min(10,
                // 20) = 10, 7 gives 5, and 3 gives 0, which the next line raises to 1.
                new_cost = Mathf.Min( m_cost_if_unsolved, State.get_dozer_dollars() - State.get_dozer_dollars() % 5 );
                new_cost = Mathf.Max( new_cost, 1 );
            }
        }

		if( m_puzzle_board_to_price != null )
        {
		    m_puzzle_board_to_price.set_unlock_cost(new_cost);
        }
    }
}
