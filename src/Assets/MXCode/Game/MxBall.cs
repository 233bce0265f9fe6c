/*
 * Turns the ball's collision and trigger reports into glows, stars and scores: touching a mallet,
 * a Border object or an AI object lights glows through MxGame, and entering a Goal trigger while
 * GameState is 0 scores for a side, then puts the ball at rest on that goal's spawn point. MxGame
 * is found on the Main Camera at Awake, and the last mallet to touch the ball is remembered for
 * four-player scoring.
 */
using UnityEngine;

public class MxBall : MonoBehaviour
{
    public Transform[] PointOfSpawn;

    private MxGame m_scriptGame;
    private MxPlayerController m_lastPlayer;

    void Awake()
    {
        name = "Ball";
        m_scriptGame = GameObject.Find("Main Camera").GetComponent<MxGame>();
    }

    void OnCollisionEnter(Collision p_collision)
    {
        GameObject other = p_collision.gameObject;
        MxPlayerController player = other.GetComponent<MxPlayerController>();
        if (player)
        {
            m_scriptGame.SphereGlow();
            m_scriptGame.PlayerGlow(player);
            m_lastPlayer = player;
        }
        else if (other.name.StartsWith("Border"))
        {
            m_scriptGame.BorderGlow(transform.position);
            m_scriptGame.CreateStar(transform.position);
        }
        else if (other.name.StartsWith("AI"))
        {
            m_scriptGame.SphereGlow();
            m_scriptGame.AiGlow();
        }
    }

    void OnTriggerEnter(Collider p_other)
    {
        if (m_scriptGame.GameState != 0 || !p_other.name.StartsWith("Goal"))
        {
            return;
        }
        // goal N belongs to PlayerPos N-1
        int goal = int.Parse(p_other.name.Substring(4));
        if (m_scriptGame.Mode == MxGame.GameMode.PlayerVsPlayerX4)
        {
            // No striker, or a striker into its own goal, counts as self; e.g. Position 0 striking
            // into Goal3 gives AddPlayGoal(1, false).
            bool self = !m_lastPlayer || (int)m_lastPlayer.Position == goal - 1;
            m_scriptGame.AddPlayGoal(self ? goal : (int)m_lastPlayer.Position + 1, self);
        }
        else if (m_scriptGame.Mode != MxGame.GameMode.PlayerVsPlayer_Bluetooth)
        {
            if (goal == 1)
            {
                m_scriptGame.AddAiGoal();
            }
            else
            {
                m_scriptGame.AddPlayGoal();
            }
        }
        else if (Network.isServer)
        {
            // Only the server scores, for every peer.
            m_scriptGame.networkView.RPC(goal == 1 ? "AddAiGoal" : "AddPlayGoal", RPCMode.All);
        }
        m_lastPlayer = null;
        transform.position = PointOfSpawn[goal - 1].position;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
    }
}
