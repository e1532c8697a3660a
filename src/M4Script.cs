/*
 * Runs the base-defense mission against two attackers, s1 and s2. On the first Update it scatters
 * both up to 1000 units in x and z, collects the home airport's hangars, gives both attackers the
 * hangar waypoints and hides s2. Later frames release s2 once s1 has crashed, report success when
 * both have crashed, warn when hangars fall and end the game once none are left.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class M4Script : MonoBehaviour
{
    private WarningMessages warnings;
    private MissionManager missionManager;
    public SeekSteer s1;
    public SeekSteer s2;
    public ArrayList hangars = new ArrayList();
    private bool displayed;

    private bool loaded;

    // Use this for initialization
    void Start()
    {
        this.missionManager = (MissionManager)GameObject.Find("MissionManager").GetComponent(typeof(MissionManager));
        this.warnings = missionManager.warnings;
    }

    // Update is called once per frame
    void Update()
    {
        // Setup runs once on the first Update rather than in Start, guarded by loaded.
        if (!loaded)
        {
            loaded = true;
            // Each axis gets its own random offset; for example, a start at x 200 ends somewhere
            // between -800 and 1200.
            this.s1.rigidbody.position = new Vector3(this.s1.rigidbody.position.x + Random.Range(-1000f, 1000f), this.s1.rigidbody.position.y, this.s1.rigidbody.position.z + Random.Range(-1000f, 1000f));
            this.s2.rigidbody.position = new Vector3(this.s2.rigidbody.position.x + Random.Range(-1000f, 1000f), this.s2.rigidbody.position.y, this.s2.rigidbody.position.z + Random.Range(-1000f, 1000f));

            //activate the base in order to determine the hangars
            GameObject airport = (GameObject)missionManager.objectList["airport"];
            bool wasActive = airport.active;
            if (!wasActive)
            {
                airport.SetActiveRecursively(true); //need it :-()
            }
            // Hangars are collected while the airport is forced active, because inactive children
            // are not returned.
            hangars.AddRange(airport.GetComponentsInChildren(typeof(HangarCollider)));

            //the enemy will start flying away, when they get close to destination points.
            GameObject hangarsWaypoint = GameObject.Find("hangarsWaypoint");
            // Every child of hangarsWaypoint becomes an optional target for both attackers.
            foreach (Transform t in hangarsWaypoint.transform)
            {
                this.s1.AddOptional(t);
                this.s2.AddOptional(t);
            }

            //disable the Wingman as long as the first enemy does not crash.
            this.s2.gameObject.SetActiveRecursively(false);
            if (!wasActive)
            {
                airport.SetActiveRecursively(false); //need it :-()
            }
        }

        // After success or defeat, the later checks stop running.
        if (displayed || hangars.Count == 0)
        {
            return;
        }

        //only trigger Wingman, when first enemy got destroyed.
        if (s1.crashed && !s2.gameObject.active)
        {
            // s2 is activated only after s1 has crashed and while s2 is still inactive.
            s2.gameObject.SetActiveRecursively(true);
        }

        //success
        if (s1.crashed && s2.crashed)
        {
            // Success is checked before the hangars, so it wins if both happen in the same frame.
            displayed = true;
            missionManager.MissionAccomplished();
            SmartFoxManager.UnlockAchievement(873792, "You've been promoted to Lietenant!");
            return;
        }
        // Same collect-then-remove pattern as the bombing mission, so the list is not changed
        // while it is being iterated.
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
            // One warning is shown per frame in which hangars fall, however many fall at once.
            this.warnings.setText(LanguageScript.getLanguage("BaseUnderAttack"), Color.red, 3);
            foreach (HangarCollider h in destroyed)
            {
                hangars.Remove(h);
            }
        }

        //fail
        if (hangars.Count == 0)
        {
            // With every hangar gone, the mission ends in defeat.
            this.warnings.setText(LanguageScript.getLanguage("BaseDestroyed"), Color.red, 5);
            this.missionManager.GameOver();
        }
    }
}
