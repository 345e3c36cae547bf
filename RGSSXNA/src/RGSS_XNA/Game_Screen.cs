/*
 * Holds the screen effects driven by events and battles: brightness fades, tone changes, flashes,
 * shaking, weather and pictures. Each start_ method stores a target and a frame count, and update,
 * called once per frame, moves every active effect toward its target. It does this by taking a
 * share of the remaining difference weighted by the frames left, so the final frame lands exactly
 * on the target. The clear methods reset each effect, and binary_write and binary_read save and
 * restore every field in one fixed order.
 */
using System;
using System.IO;
using GenericsPlus;

using NumSys = System.Int32;
using Null = System.Object;

namespace RGSS_XNA{
public class Game_Screen : IBinarizable {
    /// <summary>
    /// Brightness runs from 255 (full) down to 0 (black) and is changed by the fade methods.
    /// </summary>
    public NumSys brightness;
    public Tone tone;
    public Color flash_color;
    public Game_Pictures pictures;
    /// <summary>
    /// Current shake offset, which swings between about -2 and +2 times shake_power while shaking.
    /// </summary>
    public NumSys shake;
    public string weather_type;
    public float weather_power;
    public int fadein_duration, fadeout_duration, flash_duration, shake_power, shake_speed,
    shake_duration, shake_direction, weather_duration;
    public float weather_power_target;
    public Tone tone_target;
    public int tone_duration;
    public Game_Screen() { initialize(); }
    /// <summary>
    /// pictures must exist before clear runs, because clear_pictures erases each of them.
    /// </summary>
    public void initialize() { pictures = new Game_Pictures(); clear(); }
    public void clear() {
        clear_fade();
        clear_tone();
        clear_flash();
        clear_shake();
        clear_weather();
        clear_pictures();
    }
    public void clear_fade() {
        brightness = 255;
        fadeout_duration = 0;
        fadein_duration = 0;
    }
    public void clear_tone() {
        tone = new Tone();
        tone_target = new Tone();
        tone_duration = 0;
    }
    public void clear_flash() {
        flash_color = new Color();
        flash_duration = 0;
    }
    public void clear_shake() {
        shake_power = 0;
        shake_speed = 0;
        shake_duration = 0;
        // Shaking starts in the positive direction; update_shake flips this between 1 and -1.
        shake_direction = 1;
        shake = 0;
    }
    public void clear_weather() {
        // "none" marks no weather. change_weather and update_weather compare against it.
        weather_type = "none";
        weather_power = 0.0f;
        weather_power_target = 0;
        weather_duration = 0;
    }
    public void clear_pictures() { pictures.Each(
        (Action<Game_Picture>) (picture => 
            picture.erase()
        )
    );
    }
    public void start_fadeout(int duration) {
        fadeout_duration = duration;
        fadein_duration = 0;
    }
    public void start_fadein(int duration) {
        fadein_duration = duration;
        fadeout_duration = 0;
    }
    public void start_tone_change(Tone tone, int duration) {
        tone_target = tone.Clone();
        tone_duration = duration;
        // A duration of 0 applies the target tone immediately instead of easing over frames.
        if (tone_duration == 0) {
            this.tone = tone_target.Clone();
        }
    }
    public void start_flash(Color color, int duration) {
        flash_color = color.Clone;
        flash_duration = duration;
    }
    public void start_shake(int power, int speed, int duration) {
        shake_power = power;
        shake_speed = speed;
        shake_duration = duration;
    }
    public void change_weather(string type, int power, int duration) {
        // Switching to "none" with a nonzero duration keeps the current type while the power
        // fades. update_weather sets the type to "none" once the fade reaches zero.
        if (type != "none" || duration == 0) {
            weather_type = type;
        }
        weather_power_target = type == "none" ? 0 : power;
        weather_duration = duration;
        if (duration == 0) {
            weather_power = weather_power_target;
        }
    }
    public void update() {
        update_fadeout();
        update_fadein();
        update_tone();
        update_flash();
        update_shake();
        update_weather();
        update_pictures();
    }
    public void update_fadeout() {
        if (fadeout_duration > 0) {
            var d = fadeout_duration;
            // Integer step toward 0. With brightness 255 and d = 2 it becomes 127, and on the last
            // frame (d = 1) it becomes exactly 0.
            brightness = brightness * (d - 1) / d;
            fadeout_duration--;
        }
    }
    public void update_fadein() {
        if (fadein_duration > 0) {
            var d = fadein_duration;
            // With d = 1 this yields exactly 255, so a fade-in always ends at full brightness.
            brightness = (brightness * (d - 1) + 255) / d;
            fadein_duration--;
        }
    }
    public void update_tone() {
        if (tone_duration > 0) {
            var d = tone_duration;
            // Each channel moves 1/d of the way to the target. With red 0, target 100 and d = 4,
            // red becomes 25; at d = 1 it equals the target.
            tone.red = (tone.red * (d - 1) + tone_target.red) / d;
            tone.green = (tone.green * (d - 1) + tone_target.green) / d;
            tone.blue = (tone.blue * (d - 1) + tone_target.blue) / d;
            tone.gray = (tone.gray * (d - 1) + tone_target.gray) / d;
            tone_duration--;
        }
    }
    public void update_flash() {
        if (flash_duration > 0) {
            var d = flash_duration;
            // Only alpha fades, reaching 0 on the last frame of the flash.
            flash_color.alpha = flash_color.alpha * (d - 1) / d;
            flash_duration--;
        }
    }
    public void update_shake() {
        // Shaking keeps running after its duration ends until the offset returns to 0.
        if (shake_duration > 0 || shake != 0) {
            // Per-frame change. With power 5, speed 5 and direction 1 it is 2.5, and the cast
            // below truncates it to 2.
            var delta = shake_power * shake_speed * shake_direction / 10.0;
            // On the final frames, if the next step would cross zero (for example shake 3 with
            // delta -4, giving 3 × -1 < 0), the offset snaps to 0 and shaking stops.
            if (shake_duration <= 1 && shake * (shake + delta) < 0)
                shake = 0;
            else
                shake += (NumSys)delta;
            if (shake > shake_power * 2)
                shake_direction = -1;
            if (shake < - shake_power * 2)
                shake_direction = 1;
            shake_duration--;
        }
    }
    public void update_weather() {
        if (weather_duration > 0) {
            var d = weather_duration;
            // Power moves 1/d of the way toward the target each frame.
            weather_power = (weather_power * (d - 1) + weather_power_target) / d;
            weather_duration--;
            // Once a fade to zero power finishes, the type is reset to "none".
            if (weather_duration == 0 && weather_power_target == 0)
                weather_type = "none";
        }
    }
    public void update_pictures() { pictures.Each(
        (Action<Game_Picture>) (picture => 
            picture.update()
        )
    ); }
    public void start_flash_for_damage() {
        // Red flash at alpha 128 that fades out over 8 frames.
        start_flash(new Color(255, 0, 0, 128), 8); }

    #region IBinarizable implementation
    /// <summary>
    /// Write order must match binary_read field for field.
    /// </summary>
    public void binary_write(BinaryWriter bw) {
        bw.Write(brightness);
        bw.Write(tone);
        bw.Write(flash_color);
        bw.Write(pictures);
        bw.Write(shake);
        bw.Write(weather_type);
        bw.Write(weather_power);
        bw.Write(fadein_duration);
        bw.Write(fadeout_duration);
        bw.Write(flash_duration);
        bw.Write(shake_power);
        bw.Write(shake_speed);
        bw.Write(shake_duration);
        bw.Write(shake_direction);
        bw.Write(weather_power_target);
        bw.Write(weather_duration);
        bw.Write(tone_target);
        bw.Write(tone_duration);
    }
    public void binary_read(BinaryReader br) {
        brightness = br.ReadInt32();
        br.Read(ref tone);
        br.Read(ref flash_color);
        br.Read(ref pictures);
        shake = br.ReadInt32();
        weather_type = br.ReadString();
        weather_power = br.ReadSingle();
        fadein_duration = br.ReadInt32();
        fadeout_duration = br.ReadInt32();
        flash_duration = br.ReadInt32();
        shake_power = br.ReadInt32();
        shake_speed = br.ReadInt32();
        shake_duration = br.ReadInt32();
        shake_direction = br.ReadInt32();
        weather_power_target = br.ReadSingle();
        weather_duration = br.ReadInt32();
        br.Read(ref tone_target);
        tone_duration = br.ReadInt32();
    }
    #endregion IBinarizable implementation

}}
