/*
 * Two language choices, and Japanese as 0 is the default.
 */
namespace RGSS_XNA {
public enum Language {Japanese, International}
}
