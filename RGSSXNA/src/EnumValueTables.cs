/*
 * Fourteen static tables that map names to integer values, one per value group, such as sticks,
 * commands, vehicle types and sprite effects. This class never creates or fills them, so each
 * stays null until some code assigns it, and any lookup before then throws.
 */
using System.Collections.Generic;

internal class EnumValueTables {
    internal static Dictionary<string, int> stick_values;

    internal static Dictionary<string, int> item_type_values;

    internal static Dictionary<string, int> command_values;

    internal static Dictionary<string, int> collapse_values;

    internal static Dictionary<string, int> language_values;

    internal static Dictionary<string, int> vehicle_type_values;

    internal static Dictionary<string, int> sprite_effect_values;

    internal static Dictionary<string, int> speed_values;

    internal static Dictionary<string, int> timing_values;

    internal static Dictionary<string, int> aspect_ratio_values;

    internal static Dictionary<string, int> sprite_kind_values;

    internal static Dictionary<string, int> trigger_values;

    internal static Dictionary<string, int> motion_state_values;

    internal static Dictionary<string, int> extra_values;
}
