/*
 * Holds the global settings for character lights: a table of named FyxLFX_data presets, the game
 * switch index that turns lights on and off, a start-on flag and the per-frame fade step.
 * Sprite_FFXLight reads On_Off_Switch in max_opacity and Fade_Time in update_fadeinout. The scene
 * accessor returns the current scene only when it is a Scene_Map, otherwise null.
 */
using GenericsPlus;
using RPGX.Undef_Scripts;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RGSS_XNA
{
    public static class FFXLFX
    {
        static FFXLFX()
        {
            // A colour channel of -1 makes Sprite_FFXLight.setup replace that channel with a
            // GM.rand(256) value. Presets that omit a field leave it null, so setup keeps the
            // sprite's current value for it.
            Presets = new RDictionary<string, FyxLFX_data>{
                {"Ground" , new FyxLFX_data{filename = "ground", flicker = new int[] {200,100}, zx = 4, zy = 4, blend = 1, color = new int[]{155, 100, 0}}},
                {"Lantern" , new FyxLFX_data{filename = "lantern", flicker = new int[] {500,100}, zx = 1, zy = 1, blend = 1, color = new int[]{190, 100, 0}, offset = new int[2]}},
                {"Lightbug" , new FyxLFX_data{filename = "ground", flicker = new int[] {500,200}, zx = 1, zy = 1, z=false, blend = 1, color = new int[]{-1, -1, -1}, offset = new int[] {0, -6}, @switch=false}},
                {"Ghost", new FyxLFX_data{filename="ghost", flicker = new int[]{0,0}, zx = 2, zy=2, blend=1, color = new int[]{-1,-1,-1}, offset = new int[] {0,-16}, opacity = -170, wave = new int[] {2,5,1}, fadein = true}},
                {"Fireplace" , new FyxLFX_data{filename = "fireplace", flicker = new int[] {500,200}, color = new int[]{220,10,0}, blend = 1}},
                {"Drunk" , new FyxLFX_data{filename = "ground", @switch=false, zx = 3, zy = 4, color = new int[]{220,10,0}, blend = 1}},
                {"Torch1" , new FyxLFX_data{filename = "Light", @switch = false, zx = 6, zy = 6, color = new int[]{220, -100, -255}, blend = 1}}
            };
            // Index into Globals.game_switches; while that switch is off, every light whose
            // @switch is true gets a max_opacity of 0.
            On_Off_Switch = 200;
            Sys_Starts_On = true;
            // Amount added to or taken from opacity on each update while a fade runs.
            Fade_Time = 3;
        }

        public static RDictionary<string,FyxLFX_data> Presets;

        public static int On_Off_Switch;
        public static bool Sys_Starts_On;

        public static int Fade_Time;

        internal static Scene_Map scene {
            get
            {
                return SceneManager.scene is Scene_Map ? SceneManager.scene as Scene_Map : null;
            }
        }
    }
}
