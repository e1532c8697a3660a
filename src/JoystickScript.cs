/*
 * Copies the saved control sensitivity and Y-axis switch into the settings widgets, and writes
 * slider changes back to SmartFoxManager.
 */
using UnityEngine;

public class JoystickScript : MonoBehaviour
{
    public UISlider sensitivitySwitch;
    public UIStateToggleBtn ycoordinate;

    // Use this for initialization
    void Start()
    {
        this.sensitivitySwitch.Value = SmartFoxManager.ControlSensitivity;
        // Toggle state 0 stands for a switched Y axis, and 1 for the normal axis.
        this.ycoordinate.SetToggleState(SmartFoxManager.Instance.switchYCoordinate ? 0 : 1);
    }

    void OnEnable() {
        this.ycoordinate.SetToggleState(SmartFoxManager.Instance.switchYCoordinate ? 0 : 1);
    }

    public void sensitivitySwitchChanged() {
        SmartFoxManager.ControlSensitivity = this.sensitivitySwitch.Value;
    }

}
