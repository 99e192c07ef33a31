/*
 * When a puzzle's unlock state is reported, copies it into the linked unlock-flag prerequisite, if
 * one is assigned.
 */
using UnityEngine;

public class PuzzleUnlockCallbackPrereqFlag : PuzzleUnlockCallback
{
	[SerializeField] private PrerequisiteUnlockFlag m_prerequisite_unlock_flag;
	
	void Awake()
	{
		validity_check();
	}
	
	void validity_check()
	{
	}
	
	public override void call(bool is_unlocked)
	{
		if( m_prerequisite_unlock_flag != null )
		{
			m_prerequisite_unlock_flag.set_unlocked( is_unlocked );
		}
	}
}
