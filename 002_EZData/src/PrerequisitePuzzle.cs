/*
 * Requires every assigned puzzle board to be complete, and displays their names as a
 * comma-separated list.
 */
using UnityEngine;

public class PrerequisitePuzzle : Prerequisite
{
	[SerializeField] private PuzzleBoard[] m_puzzle_board;
	

	public override bool are_conditions_satisfied()
	{
		for( int i = 0; i < m_puzzle_board.Length; ++i )
		{
			// Null slots are skipped, so an empty array or one holding only nulls counts as
			// satisfied.
			if( m_puzzle_board[i] && !m_puzzle_board[i].is_puzzle_board_complete() )
			{
				return false;
			}
		}
		return true;
	}
	
	public override string get_prereq_display_value()
	{
		if( m_puzzle_board.Length < 1 )
		{
			Debug.LogError("m_puzzle_board is empty", this);
		}

		string display_value = string.Empty;
		for( int i = 0; i < m_puzzle_board.Length; ++i )
		{
			if( m_puzzle_board[i] )
			{
				// The separator goes before every name but the first, so boards named A and B give
				// "A, B".
				if ( display_value.Length > 0 )
				{
					display_value += ", ";
				}

				display_value += m_puzzle_board[i].get_display_name();
			}
		}
		
		// Reached when the array is empty or every slot is null.
		if( display_value.Length <= 0 )
		{
			Debug.LogError("PrerequisitePuzzle: Could not create display string", this);
			return "NULL";
		}
		return display_value;
	}
}
