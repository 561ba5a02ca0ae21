/*
 * Registers the machine's account as a user with a player and runs the engage state machine each
 * frame. Init adds that first user and player. Update first updates every non-null player. It then
 * turns Engage into Engaging, and on the next frame turns Engaging into Engaged after adding a new
 * user and player, making that player primary and raising the primary-player change. SwitchUser
 * and EngageController go straight to Engaged.
 */
using UnityEngine;

public class SystemModule : SystemModuleSkeleton
{
    public override void Init()
    {
        base.Init();
        // Until there is a sign in dialog, assume current machine user is signed in:
        UserGDT user = new UserGDT();
        m_users.Add(user);
        PlayerGDT primaryPlayer = new PlayerGDT(user);
        m_players.Add(primaryPlayer);
    }

    public override void Update()
    {
        // Handle engage for all players:
        for (int i = 0; i < m_players.Count; i++)
        {
            if (m_players[i] != null)
                m_players[i].Update();
        }
        // Handle engaging the primary player:
        switch (EngageState)
        {
            case SystemConnector.EngageState.Engage:
                _SetEngagePlayerState(SystemConnector.EngageState.Engaging);
                break;

            case SystemConnector.EngageState.Engaging:
                {
                    // Captured before m_primaryPlayer is replaced so the change event receives
                    // both players; each engage adds another user and player, and earlier ones
                    // stay in the lists.
                    PlayerGDT previousPrimaryPlayer = PrimaryPlayer;
                    UserGDT newUser = new UserGDT();
                    PlayerGDT newPlayer = new PlayerGDT(newUser);
                    m_users.Add(newUser);
                    m_players.Add(newPlayer);
                    m_primaryPlayer = newPlayer;
                    OnPrimaryPlayerChanged(newPlayer, previousPrimaryPlayer);
                    _SetEngagePlayerState(SystemConnector.EngageState.Engaged);
                }
                break;

            case SystemConnector.EngageState.SwitchUser:
            case SystemConnector.EngageState.EngageController:
                _SetEngagePlayerState(SystemConnector.EngageState.Engaged);
                break;
        }
    }
}
