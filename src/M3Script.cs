/*
 * Runs the bombing mission: Start gives the plane 12 bombs, collects every HangarCollider under
 * the enemy airport and registers s1 as a distance object. Update then drops the hangars flagged
 * as destroyed and reports success once the list is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class M3Script : MonoBehaviour
{
    private WarningMessages warnings;
    private MissionManager missionManager;
    public SeekSteer s1;
    public ArrayList hangars = new ArrayList();


    // Use this for initialization
    void Start()
    {
        this.missionManager = (MissionManager)GameObject.Find("MissionManager").GetComponent(typeof(MissionManager));
        this.warnings = missionManager.warnings;

        MovingAirplane airplane = (MovingAirplane)GameObject.Find("airplane").GetComponent(typeof(MovingAirplane));
        airplane.initNumberOfBombs = 12;
        airplane.numberOfBombs = airplane.initNumberOfBombs;

        GameObject airport = (GameObject)missionManager.objectList["airportenemy"];
        bool wasActive = airport.active;
        if (!wasActive)
        {
            // GetComponentsInChildren skips inactive objects here, so the airport is activated
            // briefly to find its hangars and then returned to its earlier state.
            airport.SetActiveRecursively(true); //need it :-()
        }
        hangars.AddRange(airport.GetComponentsInChildren(typeof(HangarCollider)));
        if (!wasActive)
        {
            airport.SetActiveRecursively(false); //need it :-()
        }
        airplane.AddDistanceObject(s1.gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        // The early return on an empty list means success is reported only on the frame the last
        // hangar is removed.
        if (hangars.Count == 0)
        {
            return;
        }
        // Destroyed hangars are gathered first and removed afterwards, because changing an
        // ArrayList during foreach throws.
        ArrayList destroyed = null;
        foreach (HangarCollider h in hangars)
        {
            if (h.destroyed)
            {
                if (destroyed == null)
                {
                    destroyed = new ArrayList();
                }
                destroyed.Add(h);
            }
        }

        if (destroyed != null && destroyed.Count > 0)
        {
            foreach (HangarCollider h in destroyed)
            {
                hangars.Remove(h);
            }
        }
        if (hangars.Count == 0)
        {
            missionManager.MissionAccomplished();
            SmartFoxManager.UnlockAchievement(873782, "Mission 3 Completed");
        }
    }
}
