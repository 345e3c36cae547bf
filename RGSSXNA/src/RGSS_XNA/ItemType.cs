/*
 * Item kinds, with none first, so it is the default value 0.
 */
namespace RGSS_XNA {
public enum ItemType {none, skill, item, weapon, armor}
}
