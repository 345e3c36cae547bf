/*
 * Input command codes, with EMPTY as -1, below every other code.
 */
namespace RGSS_XNA {
public enum Command {DOWN = 2, LEFT = 4, RIGHT = 6, UP = 8, A = 11, B = 12, C = 13, X = 14, Y = 15, Z = 16, L = 17, R = 18, SHIFT = 21, CTRL = 22, ALT = 23, F5 = 24, F6 = 25, F7 = 26, F8 = 27, F9 = 28, START = 31, ADD = 32, SUBTRACT = 33, EMPTY = -1}
}
