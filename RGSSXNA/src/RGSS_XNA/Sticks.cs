/*
 * Stick directions and states for both sticks, with False as the last value.
 */
namespace RGSS_XNA {
public enum Sticks { LeftStickLeft, LeftStickRight, LeftStickUp, LeftStickDown, LeftStickResting, LeftStickActive, RightStickLeft, RightStickRight, RightStickUp, RightStickDown, RightStickResting, RightStickActive, False }
}
