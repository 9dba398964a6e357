/*
 * Joystick subclass that adds nothing and relies on the Joystick base.
 */
using UnityEngine;

public class FixedJoystick : Joystick
{

}
