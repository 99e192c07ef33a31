/*
 * Shows how many pieces of a ride puzzle have been collected. A PuzzlePiece param drives
 * show_number_of_collected_pieces, which paints each icon with the collected or uncollected
 * material for that piece's puzzle id. It also removes the reward object once the count reaches
 * five. Dismissal comes from the single collider handled by the base class.
 */
using UnityEngine;

public class PopupWindowRidePieceCollected : PopupWindowWithDismissButton
{
    [SerializeField]
    private GameObject m_reward_parent_object;
    [SerializeField]
    private Renderer[] m_ride_piece_icons;

    [SerializeField]
    private Material[] m_ride_piece_collected_textures;
    [SerializeField]
    private Material[] m_ride_piece_uncollected_textures;

    protected override void validity_checks ()
    {
    }

    protected override void handle_parameter(PopupWindowParam param)
    {
        base.handle_parameter(param);
        
        PopupWindowParam.Type type = param.get_type();
        
        switch(type)
        {
            case PopupWindowParam.Type.PuzzlePiece:
                if (param.get_object() is PuzzlePiece)
                {
                    show_number_of_collected_pieces(param.get_object() as PuzzlePiece);
                }
                else if (Debug.isDebugBuild)
                {
                    Debug.LogError ("PuzzlePiece param is not a puzzle piece", this);
                }
                break;
        }
    }

    public void show_number_of_collected_pieces(PuzzlePiece puzzle_piece)
    {
        if (puzzle_piece == null)
        {
            Debug.LogError("puzzle_piece is null", this);
            return;
        }
        // Missing arrays end the update silently, unlike the logged bounds errors below.
        if (m_ride_piece_icons == null ||
            m_ride_piece_collected_textures == null ||
            m_ride_piece_uncollected_textures == null )
        {
            return;
        }
        
        int total_collected = puzzle_piece.get_total_collected();
        // A total equal to the icon count is accepted and shows every icon as collected.
        if (!MathHelper.within_inclusive(total_collected, 0, m_ride_piece_icons.Length))
        {
            Debug.LogError("ride pieces collected out of bounds", this);
            return;
        }

        int puzzle_id = puzzle_piece.get_puzzle_id();
        // puzzle_id picks one material from each array, and every icon of the popup shares it.
        if (!MathHelper.within(puzzle_id, 0, m_ride_piece_collected_textures.Length))
        {
            Debug.LogError("ride pieces collected out of bounds", this);
            return;
        }

        // With 5 icons and total_collected 3, icons 0 to 2 get the collected material and icons 3
        // to 4 the uncollected one.
        for(int i = 0; i < m_ride_piece_icons.Length; ++i)
        {
            // Icons without a renderer or current material are skipped, and a null material in
            // either array leaves the icon as it was.
            if (m_ride_piece_icons[i] == null ||
                m_ride_piece_icons[i].material == null)
            {
                continue;
            }
            
            if (i < total_collected)
            {
                if (m_ride_piece_collected_textures[puzzle_id] != null)
                {
                    m_ride_piece_icons[i].material = m_ride_piece_collected_textures[puzzle_id];
                }
            }
            else
            {
                if (m_ride_piece_uncollected_textures[puzzle_id] != null)
                {
                    m_ride_piece_icons[i].material = m_ride_piece_uncollected_textures[puzzle_id];
                }
            }
        }
        
        // At exactly five the reward object is destroyed, whatever the icon count.
        if (total_collected == 5)
        {
            Destroy(m_reward_parent_object);
        }
    }
}
