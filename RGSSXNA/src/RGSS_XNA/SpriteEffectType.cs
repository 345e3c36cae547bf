/*
 * Sprite effect kinds; none is 0, the default for an unset value.
 */
namespace RGSS_XNA {
internal enum SpriteEffectType {none, blink, instant_collapse, boss_collapse, collapse, whiten, appear, disappear}
}
