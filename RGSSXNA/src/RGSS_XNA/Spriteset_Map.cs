using System;
using GenericsPlus;
using RPG;

namespace RGSS_XNA
{
  /// <summary>
  /// Everything drawn on the map screen. viewport1 holds the parallax (its plane, drawn first),
  /// the tilemap, characters, shadow, lights and particles; viewport_fog holds the fog plane over
  /// them; viewport2 weather, pictures and timer; viewport3 the brightness overlay.
  /// </summary>
  public class Spriteset_Map
  {
    private Viewport viewport1;
    private Viewport viewport_fog;
    private Viewport viewport2;
    private Viewport viewport3;
    private Tilemap tilemap;
    private Tileset tileset;
    private Plane parallax;
    private string parallax_name;
    private Plane fog_plane;
    private string fog_name;
    private int fog_hue;
    private RList<Sprite_Character> character_sprites;
    private int map_id;
    private Sprite shadow_sprite;
    private Spriteset_Weather weather;
    private RList<Sprite_Picture> picture_sprites;
    private Sprite_Timer timer_sprite;
    // Event lights by event id; null between dispose_ffxlfx and initialize_ffxlfx (a transfer).
    private RDictionary<int, Sprite_FFXLight> lights;
    private Sprite_FFXLight player_light;
    private RList<Sprite> particles;
    public Spriteset_Map()
    {
      create_viewports();
      create_tilemap();
      create_parallax();
      create_fog();
      create_characters();
      create_shadow();
      create_weather();
      create_pictures();
      create_timer();
      particles = new RList<Sprite>();
      initialize_ffxlfx();
      update();
    }
    public void create_viewports()
    {
      viewport1 = new Viewport("SS Map VP1");
      viewport_fog = new Viewport("SS Map Fog");
      viewport2 = new Viewport("SS Map VP2");
      viewport3 = new Viewport("SS Map VP3");
      viewport_fog.z = 10;
      viewport2.z = 50;
      viewport3.z = 100;
      update_viewport_sizes();
    }
    /// <summary>
    /// A map smaller than the screen is centred: the map viewports shrink to the map's pixel size,
    /// e.g. a 20x10 map on 960x640 gives the rect (320, 160, 640, 320). Pictures, weather, timer
    /// and brightness keep the whole screen.
    /// </summary>
    public void update_viewport_sizes()
    {
      int width = Math.Min(Globals.game_map.width * 32, Graphics.width);
      int height = Math.Min(Globals.game_map.height * 32, Graphics.height);
      Microsoft.Xna.Framework.Rectangle rect = new Microsoft.Xna.Framework.Rectangle((Graphics.width - width) / 2, (Graphics.height - height) / 2, width, height);
      viewport1.rect = rect;
      viewport_fog.rect = rect;
    }
    public void create_tilemap()
    {
      tilemap = new Tilemap(viewport1);
      tilemap.map_data = Globals.game_map.data;
      load_tileset();
    }
    /// <summary>
    /// Tileset names are in the Tilemap's slot order: A1-A4, A5, B-E.
    /// </summary>
    public void load_tileset()
    {
      tileset = Globals.game_map.tileset;
      tileset.tileset_names.Each_with_index((string name, int i) => { tilemap.bitmaps[i] = Cache.tileset(name); });
      tilemap.flags = tileset.flags;
    }
    public void create_parallax()
    {
      parallax = new Plane(viewport1);
      parallax.z = -100;
    }
    public void create_fog()
    {
      fog_plane = new Plane(viewport_fog);
    }
    /// <summary>
    /// Events, vehicles, followers (last first) then the player, so at equal z the player is drawn
    /// over its followers.
    /// </summary>
    public void create_characters()
    {
      character_sprites = new RList<Sprite_Character>();
      foreach (Game_Event @event in Globals.game_map.events.Values) {
        character_sprites.push(new Sprite_Character(viewport1, @event));
      }
      foreach (Game_Vehicle vehicle in Globals.game_map.vehicles) {
        character_sprites.push(new Sprite_Character(viewport1, vehicle));
      }
      Globals.game_player.followers.Reverse_each((Game_Follower follower) => { character_sprites.push(new Sprite_Character(viewport1, follower)); });
      character_sprites.push(new Sprite_Character(viewport1, Globals.game_player));
      map_id = Globals.game_map.map_id;
    }
    public void create_shadow()
    {
      shadow_sprite = new Sprite(viewport1);
      shadow_sprite.bitmap = Cache.system("Shadow");
      shadow_sprite.ox = shadow_sprite.bitmap.width / 2;
      shadow_sprite.oy = shadow_sprite.bitmap.height;
      shadow_sprite.z = 180;
    }
    public void create_weather()
    {
      weather = new Spriteset_Weather(viewport2);
    }
    public void create_pictures()
    {
      picture_sprites = new RList<Sprite_Picture>();
    }
    public void create_timer()
    {
      timer_sprite = new Sprite_Timer(viewport2);
    }
    public void dispose()
    {
      dispose_tilemap();
      dispose_characters();
      dispose_shadow();
      dispose_weather();
      dispose_pictures();
      dispose_timer();
      dispose_ffxlfx();
      dispose_particles();
      dispose_fog();
      dispose_viewports();
    }
    public void dispose_tilemap()
    {
      tilemap.dispose();
    }
    /// <summary>
    /// Also run before a battle while the spriteset lives on, so the list is emptied and the later
    /// full dispose finds nothing left.
    /// </summary>
    public void dispose_characters()
    {
      character_sprites.each((Sprite_Character sprite) => { sprite.dispose(); });
      character_sprites.Clear();
    }
    public void dispose_shadow()
    {
      shadow_sprite.dispose();
    }
    public void dispose_weather()
    {
      weather.dispose();
    }
    public void dispose_pictures()
    {
      picture_sprites.each((Sprite_Picture sprite) => { if (sprite != null) sprite.dispose(); });
    }
    public void dispose_timer()
    {
      timer_sprite.dispose();
    }
    public void dispose_particles()
    {
      particles.each((Sprite particle) => { particle.dispose(); });
      particles.Clear();
    }
    /// <summary>
    /// Fog bitmaps are loaded uncached, so the spriteset owns and frees them; the parallax bitmap
    /// belongs to the cache and its plane goes with viewport1.
    /// </summary>
    public void dispose_fog()
    {
      if (fog_plane.bitmap != null) fog_plane.bitmap.dispose();
      fog_plane.dispose();
    }
    public void dispose_viewports()
    {
      viewport1.dispose();
      viewport_fog.dispose();
      viewport2.dispose();
      viewport3.dispose();
    }
    public void update()
    {
      update_tileset();
      update_tilemap();
      update_parallax();
      update_fog();
      update_characters();
      update_shadow();
      update_weather();
      update_pictures();
      update_timer();
      update_ffxlfx();
      update_particles();
      update_viewports();
    }
    /// <summary>
    /// A tileset change reloads the sheets, rebuilds the tiles and the characters drawn from tiles.
    /// </summary>
    public void update_tileset()
    {
      if (tileset != Globals.game_map.tileset) {
        load_tileset();
        tilemap.refresh();
        refresh_characters();
      }
    }
    public void refresh_characters()
    {
      dispose_characters();
      create_characters();
    }
    /// <summary>
    /// The tilemap scrolls by the map display position in pixels (32 per tile).
    /// </summary>
    public void update_tilemap()
    {
      tilemap.map_data = Globals.game_map.data;
      tilemap.ox = (int)(Globals.game_map.display_x * 32);
      tilemap.oy = (int)(Globals.game_map.display_y * 32);
      tilemap.update();
    }
    public void update_parallax()
    {
      if (parallax_name != Globals.game_map.parallax_name) {
        parallax_name = Globals.game_map.parallax_name;
        parallax.bitmap = Cache.parallax(parallax_name);
      }
      parallax.ox = Globals.game_map.parallax_ox(parallax.bitmap);
      parallax.oy = Globals.game_map.parallax_oy(parallax.bitmap);
    }
    /// <summary>
    /// The fog scrolls with the map plus its own drift; a new name or hue reloads the bitmap,
    /// shifted by the hue. An empty name loads a bitmap without texture, which the plane never
    /// draws.
    /// </summary>
    public void update_fog()
    {
      Game_Fog fog = Globals.game_map.fog;
      if (fog_name != fog.name || fog_hue != fog.hue) {
        if (fog_plane.bitmap != null) fog_plane.bitmap.dispose();
        fog_name = fog.name;
        fog_hue = fog.hue;
        fog_plane.bitmap = Cache.fog(fog_name);
        if (fog_hue != 0 && fog_plane.bitmap.has_texture) fog_plane.bitmap.change_hue(fog_hue);
      }
      fog_plane.visible = fog.visible;
      fog_plane.opacity = fog.opacity;
      fog_plane.blend_type = fog.blend_type;
      fog_plane.zoom_x = fog_plane.zoom_y = fog.zoom;
      fog_plane.tone = fog.tone;
      fog_plane.ox = (int)(Globals.game_map.display_x * 32) + fog.ox;
      fog_plane.oy = (int)(Globals.game_map.display_y * 32) + fog.oy;
    }
    public void update_characters()
    {
      if (map_id != Globals.game_map.map_id) {
        refresh_characters();
      }
      character_sprites.each((Sprite_Character sprite) => { sprite.update(); });
    }
    /// <summary>
    /// The airship's shadow sits on the ground under it and darkens with altitude: 8 opacity per
    /// pixel, so it is hidden while the airship is landed.
    /// </summary>
    public void update_shadow()
    {
      Game_Vehicle airship = Globals.game_map.airship;
      shadow_sprite.x = airship.screen_x;
      shadow_sprite.y = airship.screen_y + airship.altitude;
      shadow_sprite.opacity = airship.altitude * 8;
      shadow_sprite.update();
    }
    public void update_weather()
    {
      weather.type = Globals.game_map.screen.weather_type;
      weather.power = Globals.game_map.screen.weather_power;
      weather.ox = (int)(Globals.game_map.display_x * 32);
      weather.oy = (int)(Globals.game_map.display_y * 32);
      weather.update();
    }
    /// <summary>
    /// As in battle, a picture's sprite is made the first time its number shows up and kept.
    /// </summary>
    public void update_pictures()
    {
      Globals.game_map.screen.pictures.Each((Game_Picture pic) => {
        if (picture_sprites[pic.number] == null) {
          picture_sprites[pic.number] = new Sprite_Picture(viewport2, pic);
        }
        picture_sprites[pic.number].update();
      });
    }
    public void update_timer()
    {
      timer_sprite.update();
    }
    /// <summary>
    /// viewport1 (and the fog) carry screen tone and shake, viewport2 the flash colour, viewport3
    /// black at 255 minus brightness.
    /// </summary>
    public void update_viewports()
    {
      viewport1.tone.set(Globals.game_map.screen.tone);
      viewport1.ox = Globals.game_map.screen.shake;
      viewport_fog.ox = Globals.game_map.screen.shake;
      viewport2.color.set(Globals.game_map.screen.flash_color);
      viewport3.color.set(0, 0, 0, 255 - Globals.game_map.screen.brightness);
      viewport1.update();
      viewport_fog.update();
      viewport2.update();
      viewport3.update();
    }
    /// <summary>
    /// Screen offset that turns a point on screen into map pixels: the scroll in pixels less the
    /// left/top of the map viewport (non-zero when a small map is centred).
    /// </summary>
    public int[] tilemap_offset()
    {
      return new int[] { tilemap.ox - viewport1.x, tilemap.oy - viewport1.y };
    }
    #region FFX-LFX
    /// <summary>
    /// Builds a light for every event whose page has one, and the player's if it carries one.
    /// </summary>
    public void initialize_ffxlfx()
    {
      lights = new RDictionary<int, Sprite_FFXLight>();
      refresh_ffxlfx();
      if (Globals.game_player.light_cache != null) {
        player_lfx();
      }
    }
    public void dispose_ffxlfx()
    {
      if (lights != null) {
        lights.Values.each((Sprite_FFXLight light) => { light.dispose(); });
        lights = null;
      }
      if (player_light != null) {
        player_light.dispose();
        player_light = null;
      }
    }
    /// <summary>
    /// Runs after any event refresh: an event that gained a light gets one, an event whose page
    /// lost it fades its light out (it is removed once faded). A light whose data changes is set
    /// up again by the sprite itself.
    /// </summary>
    public void refresh_ffxlfx()
    {
      if (lights == null) return;
      foreach (var pair in Globals.game_map.events) {
        bool lit = pair.Value.light_cache != null;
        if (lit && lights[pair.Key] == null) {
          lights[pair.Key] = new_light(pair.Key, pair.Value.light_cache);
        } else if (!lit && lights[pair.Key] != null) {
          lights[pair.Key].fade2nil();
        }
      }
    }
    public void remove_lfx(int key)
    {
      if (lights == null || lights[key] == null) return;
      lights[key].dispose();
      lights.Remove(key);
    }
    /// <summary>
    /// (Re)builds the player's light from game_player.light_cache, just set by the caller.
    /// </summary>
    public void player_lfx()
    {
      if (player_light != null) player_light.dispose();
      player_light = new_light("player", Globals.game_player.light_cache);
    }
    /// <summary>
    /// Clears the player's light data, so it does not come back on the next map, and fades the
    /// sprite out (removed once faded) or drops it at once.
    /// </summary>
    public void stop_player_lfx(bool fade)
    {
      Globals.game_player.light_cache = null;
      if (player_light == null) return;
      if (fade) {
        player_light.fade2nil();
      } else {
        player_light.dispose();
        player_light = null;
      }
    }
    private Sprite_FFXLight new_light(sDynamic char_id, RPGX.Undef_Scripts.FyxLFX_data cache)
    {
      Sprite_FFXLight light = new Sprite_FFXLight(viewport1, char_id);
      light.setup(cache);
      return light;
    }
    public void update_ffxlfx()
    {
      if (lights != null) {
        lights.Remove_if((int key, Sprite_FFXLight light) => {
          light.update();
          if (!light.to_nil_qm()) return false;
          light.dispose();
          return true;
        });
      }
      if (player_light != null) {
        player_light.update();
        if (player_light.to_nil_qm()) {
          player_light.dispose();
          player_light = null;
        }
      }
    }
    #endregion
    #region Particles
    /// <summary>
    /// Spawns one burst of an effect from Graphics/Pictures/Particles at an event (0: the player),
    /// offset by x, y. lock "screen" keeps the particles where they started on screen; otherwise
    /// they stay on the map spot. Each call adds a few particles, so a parallel event calling it
    /// every frame gives a steady stream. An unknown effect adds none.
    /// </summary>
    public void add_effect(int event_id, string effect, string @lock, int x, int y)
    {
      Game_Character character = event_id > 0 ? (Game_Character)Globals.game_map.events[event_id] : Globals.game_player;
      switch (effect) {
        case "fire":
        case "fire2":
          // Flames rise from the base, speeding up as they climb; "fire2" burns longer.
          2.Times(() => add_particle(character, @lock, x + GM.rand(9) - 4, y, effect,
            new float[] { (GM.rand() - 0.5f) * 0.6f, -0.5f - GM.rand() }, new float[] { 0, 0.02f }, new int[] { 255, effect == "fire" ? 10 : 6 }, 1));
          break;
        case "red":
        case "yellow":
        case "green":
        case "blue":
          // Coloured sparkles drift up around the character.
          add_particle(character, @lock, x + GM.rand(25) - 12, y - GM.rand(24), effect,
            new float[] { GM.rand() - 0.5f, -0.2f - GM.rand() * 0.8f }, new float[] { 0, 0 }, new int[] { 255, 6 }, 1);
          break;
        case "smash":
          // Debris thrown up and outward that falls back down.
          6.Times(() => add_particle(character, @lock, x, y, effect,
            new float[] { (GM.rand() - 0.5f) * 4f, -1f - GM.rand() * 3f }, new float[] { 0, -0.2f }, new int[] { 255, 12 }, 0));
          break;
        case "portal":
          // Particles start on a 24 px ring and reach its centre as they fade out (about 32
          // frames at 0.75 px a frame).
          2.Times(() => {
            double angle = GM.rand() * 2 * Math.PI;
            float cx = (float)Math.Cos(angle), cy = (float)Math.Sin(angle);
            add_particle(character, @lock, x + (int)(cx * 24), y + (int)(cy * 24), effect,
              new float[] { -cx * 0.75f, -cy * 0.75f }, new float[] { 0, 0 }, new int[] { 255, 8 }, 1);
          });
          break;
      }
    }
    private void add_particle(Game_Character character, string @lock, int x, int y, string sprite, float[] acc, float[] grav, int[] opacity, int blend)
    {
      if (@lock == "screen") {
        particles.push(new Particle_Screen(viewport1, character, x, y, sprite, acc, grav, opacity, blend));
      } else {
        particles.push(new Particle_Event(viewport1, character, x, y, sprite, acc, grav, opacity, blend));
      }
    }
    /// <summary>
    /// Particles fade by a fixed step each frame and are dropped once fully transparent.
    /// </summary>
    public void update_particles()
    {
      foreach (Sprite particle in particles.ToArray()) {
        particle.update();
        if (particle.opacity == 0) {
          particle.dispose();
          particles.Remove(particle);
        }
      }
    }
    #endregion
  }
}
