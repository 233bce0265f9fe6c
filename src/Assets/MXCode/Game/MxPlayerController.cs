using UnityEngine;
using System;

public class MxPlayerController : MonoBehaviour
{
    /// <summary>
    /// Order matters: it indexes BeginPos's tables and the screen parts in Update, and X4 uses the
    /// first four as players 0 to 3.
    /// </summary>
    public enum PlayerPos
    {
        Right,
        Left,
        Top,
        Bottom,
        BlueTooth1,
        BlueTooth2
    }

    public PlayerPos Position;
    public MxGame m_scriptGame;
    public MXBorderFade Border;

    void Awake()
    {
        m_scriptGame = GameObject.Find("Main Camera").GetComponent<MxGame>();
    }

    [RPC]
    public void BeginPos()
    {
        // Top and Bottom stand as far inside their long side as Right and Left do inside their short one
        float[] x = { 1.20173f, 1.20173f, 2.414f, -0.009f, 1.20173f, 1.20173f };
        float[] z = { 0.06867553f, 4.647335f, 2.410649f, 2.410649f, 0.06867553f, 4.647335f };
        transform.position = new Vector3(x[(int)Position], -0.6114149f, z[(int)Position]);
    }

    void Update()
    {
        // Moves only during play, and a networked mallet only on the device that owns it.
        if (m_scriptGame.GameState != 0 || (networkView && !networkView.isMine))
        {
            return;
        }
        bool x4 = m_scriptGame.Mode == MxGame.GameMode.PlayerVsPlayerX4;
        // The screen's width spans the table's z range; e.g. width 1280 gives scale ≈ 0.00407, and
        // a touch at x 640 gives z ≈ 2.42.
        float scale = (5.028068f + 0.1858287f) / Screen.width;
        foreach (Touch t in Input.touches)
        {
            // the player's part of the screen: its half, its quarter cut by the diagonals in X4, all of it in Bluetooth
            float u = t.position.x / Screen.width;
            float v = t.position.y / Screen.height;
            bool[] parts = { x4 ? u > v && u > 1 - v : u > 0.5f, x4 ? u < v && u < 1 - v : u < 0.5f, v > u && v > 1 - u, v < u && v < 1 - u, true, true };
            if (parts[(int)Position])
            {
                float z = 5.028068f - t.position.x * scale;
                if (Position == PlayerPos.BlueTooth1)
                {
                    // Each Bluetooth mallet is held to its own half of the table.
                    z = Math.Min(z, 2.410649f);
                }
                else if (Position == PlayerPos.BlueTooth2)
                {
                    z = Math.Max(z, 2.410649f);
                }
                transform.position = new Vector3(1.202495f + (t.position.y - Screen.height / 2f) * scale, transform.position.y, z);
                // Only the first touch in the player's part moves the mallet.
                return;
            }
        }
    }
}
