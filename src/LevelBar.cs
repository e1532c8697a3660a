/*
 * Draws the player's experience bar and rank badge with immediate-mode GUI, and keeps the rank,
 * clan and savings labels in step with values held on SmartFoxManager. The property setters write
 * through to that shared state and refresh their labels only on a real change; rankId also moves
 * the badge and, with sound effects on, plays the level-up sound and popup. Awake computes the
 * screen scale and layout once; OnGUI then redraws both bars from the current ratios every frame.
 */
using UnityEngine;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Logging;

public class LevelBar : MonoBehaviour
{
    private NetworkAirplane network;
    private MovingAirplane airplane;

    public Texture2D innerTexture;
    public Texture2D outerTexture;

    public SpriteText title;
    public SpriteText rankName;
    public SpriteText savings;
    public PopupMessage popup;

    /// <summary>
    /// Scale factors from a 480 by 320 reference layout to the real screen, set in Awake; before
    /// that they are zero.
    /// </summary>
    private float xScale;
    private float yScale;

    /// <summary>
    /// The outer bar shows current plus pending experience; experienceRect is the inner bar for
    /// current experience alone.
    /// </summary>
    private Rect temporaryRect;
    private Rect experienceRect;
    private Rect badgePosition;

    private float m_currentExperience = 100f;
    private float m_tempExperience = 100f;
    private float m_maxExperience = 100f;

    public int savingsAmount
    {
        get
        {
            return SmartFoxManager.savings;
        }
        set
        {
            if (SmartFoxManager.savings == value)
            {
                return;
            }
            SmartFoxManager.savings = value;
            // The #,# format groups thousands, so 12345 shows as 12,345, and zero shows as an
            // empty string.
            savings.Text = SmartFoxManager.savings.ToString("#,#");
        }
    }

    public int rankId
    {
        get
        {
            return SmartFoxManager.rankId;
        }
        set
        {
            if (SmartFoxManager.rankId == value)
            {
                return;
            }
            SmartFoxManager.rankId = value;
            // Only the vertical position changes: the row comes from Ranks.getVerticalPos, offset
            // by 5 reference units and scaled by yScale.
            badgePosition = new Rect(badgePosition.x, (5f + Ranks.getVerticalPos(rankId)) * yScale, badgePosition.width, badgePosition.height);
            // Clan members, whose clanid variable is present and not -1, get the clan name on a
            // first line above the rank.
            if (SmartFoxManager.Connection.MySelf.ContainsVariable("clanid") && SmartFoxManager.Connection.MySelf.GetVariable("clanid").GetIntValue() != -1)
            {
                rankName.Text = SmartFoxManager.Connection.MySelf.GetVariable("clan").GetStringValue() + "\n" + Ranks.getRankName(SmartFoxManager.rankId) + " (" + SmartFoxManager.rankId + ")";
            }
            else
            {
                rankName.Text = Ranks.getRankName(SmartFoxManager.rankId) + " (" + SmartFoxManager.rankId + ")";
            }
            if (SmartFoxManager.Instance.listenFX)
            {
                audio.Play();
                popup.setText("Level Up!\n" + Ranks.getRankName(value), 5);
            }
        }
    }

    public float currentExperience
    {
        get
        {
            // Capped at the maximum, so the inner bar stays within its 93-unit reference width.
            return Mathf.Min(m_currentExperience, maxExperience);
        }
        set
        {
            if (m_currentExperience == value)
            {
                return;
            }
            m_currentExperience = value;
            title.Text = tempExperience + currentExperience + " / " + maxExperience;
        }
    }

    public float tempExperience
    {
        get
        {
            // Capped to the room left above current experience; for example, max 100, current 80
            // and temp 50 give 20, so the outer bar ends exactly at full.
            return Mathf.Min(m_tempExperience, maxExperience - currentExperience);
        }
        set
        {
            if (m_tempExperience == value)
            {
                return;
            }
            m_tempExperience = value;
            // The label shows capped current plus pending over the maximum, which is 100 / 100 in
            // that example.
            title.Text = tempExperience + currentExperience + " / " + maxExperience;
        }
    }

    public float maxExperience
    {
        get
        {
            return m_maxExperience;
        }
        set
        {
            if (m_maxExperience == value)
            {
                return;
            }
            m_maxExperience = value;
            title.Text = tempExperience + currentExperience + " / " + maxExperience;
        }
    }

    void Awake()
    {
        useGUILayout = false;
        // Without a server connection, Awake stops here, leaving the scale factors at zero and the
        // labels and layout unset.
        if (!SmartFoxManager.IsConnected())
            return;

        if (SmartFoxManager.Connection.MySelf.ContainsVariable("clanid") && SmartFoxManager.Connection.MySelf.GetVariable("clanid").GetIntValue() != -1)
        {
            rankName.Text = SmartFoxManager.Connection.MySelf.GetVariable("clan").GetStringValue() + "\n" + Ranks.getRankName(SmartFoxManager.rankId) + " (" + SmartFoxManager.rankId + ")";
        }
        else
        {
            rankName.Text = Ranks.getRankName(SmartFoxManager.rankId) + " (" + SmartFoxManager.rankId + ")";
        }
        this.xScale = Screen.width / 480f;
        this.yScale = Screen.height / 320f;
        this.temporaryRect = new Rect(197f * this.xScale, 8f * this.yScale, 93f * this.xScale, 1f * this.yScale);
        this.experienceRect = new Rect(197f * this.xScale, 8f * this.yScale, 93f * this.xScale, 1f * this.yScale);
        this.network = (NetworkAirplane)GameObject.Find("airplane").GetComponent(typeof(NetworkAirplane));
        this.airplane = (MovingAirplane)GameObject.Find("airplane").GetComponent(typeof(MovingAirplane));
        this.savings.Text = SmartFoxManager.savings.ToString("#,#");
        // With the starting values of 100 each, pending is capped to 0 and the label reads 100 /
        // 100 until the setters change it.
        this.title.Text = tempExperience + currentExperience + " / " + maxExperience;
        badgePosition = new Rect(157f * xScale, (5f + Ranks.getVerticalPos(rankId)) * yScale, 16f * xScale, 16f * yScale);
    }
    public void OnGUI()
    {
        // Both are fractions of the maximum; for example, current 40, pending 20 and max 100 give
        // widths of 37.2 and 55.8 reference units before scaling.
        float experienceRatio = this.currentExperience / this.maxExperience;
        float totalRatio = (this.tempExperience + this.currentExperience) / maxExperience;
        this.experienceRect.width = 93f * experienceRatio * this.xScale;
        this.temporaryRect.width = 93f * totalRatio * this.xScale;
        // Empty bars are skipped; the outer bar is drawn first so that the inner bar covers its
        // left part.
        if (totalRatio != 0f)
        {
            GUI.DrawTexture(this.temporaryRect, this.outerTexture);
        }
        if (experienceRatio != 0f)
        {
            GUI.DrawTexture(this.experienceRect, this.innerTexture);
        }
        // The badge texture follows the current rankId at the position set by Awake or the rankId
        // setter.
        GUI.DrawTexture(badgePosition, Ranks.getRankTexture(rankId));
    }
}
