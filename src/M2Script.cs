/*
 * Checks each frame whether the plane is on the enemy airport: above speed 2 it shows a brake
 * warning once per arrival, and at or below that speed it reports the mission accomplished and
 * unlocks the achievement.
 */
using UnityEngine;

public class M2Script : MonoBehaviour
{
    public MovingAirplane movingAirplane;
    private WarningMessages warnings;
    private MissionManager missionManager;
    private bool displayed;
    private bool accomplished;

    // Use this for initialization
    void Start()
    {
        this.missionManager = (MissionManager)GameObject.Find("MissionManager").GetComponent(typeof(MissionManager));
        this.warnings = missionManager.warnings;
        this.movingAirplane = (MovingAirplane)GameObject.Find("airplane").GetComponent(typeof(MovingAirplane));
    }

    // Update is called once per frame
    void Update()
    {
        if (movingAirplane.isAtEnemyAirport())
        {
            if (movingAirplane.getSpeed() > 2.0f)
            {
                if (!displayed)
                {
                    displayed = true;
                    warnings.setText(LanguageScript.getLanguage("HitBrakes"), Color.red, 2);
                }
            }
            else if (!accomplished)
            {
                accomplished = true;
                missionManager.MissionAccomplished();
                SmartFoxManager.UnlockAchievement(873772, "Mission 2 Completed");
            }
        }
        else
        {
            // Leaving the airport re-arms the brake warning for the next approach.
            displayed = false;
        }
    }
}
