/*
 * Commands an admin can issue. They claim or release admin rights, kick, ban or unban players,
 * grant, revoke or set the default for four player permissions, and reset all achievements.
 */
using Zenmevel.Universal;

    public enum AdminCommandType
    {
        None,

        claim_admin_rights,
        release_admin_rights,

        kick_player,
        ban_player,
        unban_player,

        grant_player_guardian_scroll_permission, 
        revoke_player_guardian_scroll_permission, 
        set_default_player_guardian_scroll_permission, 

        grant_player_glyph_transplant_permission,
        revoke_player_glyph_transplant_permission, 
        set_default_player_glyph_transplant_permission, 

        grant_player_increase_cp_permission, 
        revoke_player_increase_cp_permission, 
        set_default_player_increase_cp_permission, 
        
        grant_player_change_difficulty_permission,
        revoke_player_change_difficulty_permission, 
        set_default_player_change_difficulty_permission, 

        reset_all_achievements, 

        /// <summary>
        /// Length is implicit, so it equals 19, the count of members before it with None included.
        /// </summary>
        Length
    }
