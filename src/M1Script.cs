/*
 * Runs the ring mission: the rings in array are passed in order, and an arrow on the camera points
 * to the current one while it is far away. NextRing hides the passed ring, shows the next one and
 * posts an occasional praise or warning; after the last ring it reports success and unlocks the
 * achievement, and from then on Update no longer steers the arrow.
 */
using UnityEngine;

public class M1Script : MonoBehaviour
{
    public GameObject[] array;

    private MissionManager missionManager;
    private Transform cameraTransform;
    public GameObject arrow;
    public SpriteText guitext;
    public GUIFly entryText;

    private int currentRing;
    public SeekSteer s1;
    private bool displayed;

    // Use this for initialization
    void Start()
    {
        missionManager = (MissionManager)GameObject.Find("MissionManager").GetComponent(typeof(MissionManager));
        this.cameraTransform = ((SetScreen)GameObject.Find("Main Camera").GetComponent(typeof(SetScreen))).transform;
        guitext.SetCamera(GameObject.Find("Camera").camera);
        s1.gameObject.SetActiveRecursively(false);
        // Parenting the arrow to the main camera keeps it in front of the player as the plane
        // moves.
        arrow.transform.parent = cameraTransform;
        entryText.SetTextAndBegin(LanguageScript.getLanguage("MoveUp"));
    }

    // Update is called once per frame
    public void Update()
    {
        if (displayed)
        {
            return;
        }
        // Passing through the current ring (within 20 units of its centre) moves on to the next.
        if ((cameraTransform.position - array[currentRing].transform.position).sqrMagnitude < 400f) NextRing();
        //display the arrow only if it's far away from the objectives.
        if ((cameraTransform.position - array[currentRing].transform.position).sqrMagnitude > 500000f)
        {
            // The arrow appears only beyond a squared distance of 500000, about 707 units, and
            // turns each frame toward the current ring.
            if (!arrow.active)
            {
                arrow.SetActiveRecursively(true);
            }
            arrow.transform.LookAt(array[currentRing].transform);
        }
        else if (arrow.active)
        {
            // Near the ring, the arrow is hidden.
            arrow.SetActiveRecursively(false);
        }
    }

    /**
 * Increments to the next target that has to be destroyed
 * 
 */
    public void NextRing()
    {
        if (SmartFoxManager.Instance.listenFX)
        {
            audio.Play();
        }
        // The passed ring is hidden before advancing, and this includes the last one.
        array[currentRing].SetActiveRecursively(false);
        //Display a message if defined at the current index.
        if (currentRing < array.Length - 1)
        {
            currentRing++;
            array[currentRing].SetActiveRecursively(true);
            // The messages repeat every eight rings: rings 1, 9, 17 and so on get Splendid, and
            // rings 5, 13 and so on get Terrific, while Watchout shows only at ring 6 and
            // AlmostThere only at ring 15.
            switch (currentRing % 8)
            {
                case 0:
                    break;
                case 1:
                    this.missionManager.warnings.setText(LanguageScript.getLanguage("Splendid"), Color.white, 2);
                    break;
                case 2:
                    break;
                case 3:
                    break;
                case 4:
                    break;
                case 5:
                    this.missionManager.warnings.setText(LanguageScript.getLanguage("Terrific"), Color.white, 2);
                    break;
                case 6:
                    if (currentRing == 6)
                    {
                        this.missionManager.warnings.setText(LanguageScript.getLanguage("Watchout"), Color.red, 2);
                    }
                    else break;
                    break;
                case 7:
                    if (currentRing == 15)
                    {
                        this.missionManager.warnings.setText(LanguageScript.getLanguage("AlmostThere"), Color.white, 2);
                    }
                    break;
            }
        }
        else
        {
            // Setting displayed makes Update return early, so the arrow is left as it is.
            displayed = true;
            this.missionManager.MissionAccomplished();
            SmartFoxManager.UnlockAchievement(873762, "Mission 1 Completed");
        }
    }

}
