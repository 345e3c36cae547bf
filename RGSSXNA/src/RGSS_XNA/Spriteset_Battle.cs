/*
 * Builds, refreshes and tears down the sprites shown during a battle: two centred battleback
 * layers, enemy and party-slot battler sprites, picture sprites and a timer, spread over three
 * stacked viewports plus a popups viewport. The constructor creates the viewports before anything
 * else because every later create step hands a viewport to its sprites, then runs update once so
 * the first frame already shows the party and screen state. Each update pushes the troop screen's
 * tone, shake, flash and brightness into the viewports. Battleback names fall back from
 * battle-test system data, to the map's own setting, then, on overworld maps, to vehicle and
 * terrain under the player.
 */
using System;
using System.Linq;
using GenericsPlus;

using rint = System.Int32;

namespace RGSS_XNA
{
  internal class Spriteset_Battle
  {
    /// <summary>
    /// Holds the backgrounds and battler sprites; it alone receives screen tone and shake.
    /// </summary>
    internal Viewport viewport1;
    /// <summary>
    /// At z 50, above viewport1; holds pictures and the timer and receives the flash colour.
    /// </summary>
    private Viewport viewport2;
    /// <summary>
    /// At z 100; used only as a darkening overlay driven by screen brightness.
    /// </summary>
    private Viewport viewport3;
    private Sprite back1_sprite;
    private Sprite back2_sprite;
    public RList<Sprite_Battler> enemy_sprites;
    public RList<Sprite_Battler> actor_sprites;
    public RList<Sprite_Picture> picture_sprites;
    private Sprite_Timer timer_sprite;
    /// <summary>
    /// At z 200, so popups draw above all three battle viewports.
    /// </summary>
    public Viewport viewportPopups;
    internal Spriteset_Battle()
    {
      create_viewports();
      create_battleback1();
      create_battleback2();
      create_enemies();
      create_actors();
      create_pictures();
      create_timer();
      update();
    }
    [Alias("spriteset_battle_create_viewports_abe", "create_viewports")]
    internal void create_viewports()
    {
      // The aliased body runs first, so the three battle viewports exist before the popups
      // viewport is added on top.
      spriteset_battle_create_viewports_abe();
      viewportPopups = new Viewport("Popups viewp");
      viewportPopups.z = 200;
    }
    public void spriteset_battle_create_viewports_abe()
    {
      viewport1 = new Viewport("SS Battle VP1");
      viewport2 = new Viewport("SS Battle VP2");
      viewport3 = new Viewport("SS Battle VP3");
      viewport2.z = 50;
      viewport3.z = 100;
    }
    public void create_battleback1()
    {
      back1_sprite = new Sprite(viewport1);
      back1_sprite.bitmap = battleback1_bitmap;
      back1_sprite.z = 0;
      center_sprite(back1_sprite);
    }
    public void create_battleback2()
    {
      back2_sprite = new Sprite(viewport1);
      back2_sprite.bitmap = battleback2_bitmap;
      back2_sprite.z = 1;
      center_sprite(back2_sprite);
    }
    internal Bitmap battleback1_bitmap
    {
      get 
      {
        if (battleback1_name != null) {
          return global::RGSS_XNA.Cache.battleback1(battleback1_name);
        }
        // With no resolved name the backdrop is a blurred copy of the scene background, so the
        // floor layer is never empty.
        return create_blurry_background_bitmap();
      }
    }
    internal Bitmap battleback2_bitmap
    {
      get 
      {
        if (battleback2_name != null) {
          return global::RGSS_XNA.Cache.battleback2(battleback2_name);
        }
        // A 1x1 bitmap keeps back2_sprite's bitmap non-null, so center_sprite and
        // dispose_battleback2 still work; centring it gives ox 0 and oy 0.
        return new Bitmap(1, 1);
      }
    }
    internal Bitmap create_blurry_background_bitmap()
    {
      Bitmap background_bitmap = global::RGSS_XNA.SceneManager.background_bitmap;
      Bitmap blurry_bitmap = new Bitmap(640, 480);
      // Stretches the background, whatever its size, to fill the whole 640x480 bitmap before
      // blurring.
      blurry_bitmap.stretch_blt(blurry_bitmap.rect, background_bitmap, background_bitmap.rect);
      blurry_bitmap.radial_blur(120, 16);
      return blurry_bitmap;
    }
    internal string battleback1_name
    {
      get 
      {
        // In battle test the system data is returned as is, without the map or terrain fallbacks.
        if (global::RGSS_XNA.Globals.BTEST) {
          return Globals.data_system.battleback1_name;
        }
        // A battleback set on the map takes priority over anything derived from terrain.
        if (Globals.game_map.battleback1_name != null) {
          return Globals.game_map.battleback1_name;
        }
        if (Globals.game_map.overworld) {
          return overworld_battleback1_name;
        }
        // Null here makes battleback1_bitmap use the blurred background instead of the cache.
        return null;
      }
    }
    internal string battleback2_name
    {
      get 
      {
        if (Globals.BTEST) {
          return Globals.data_system.battleback2_name;
        }
        if (Globals.game_map.battleback2_name != null) {
          return Globals.game_map.battleback2_name;
        }
        if (Globals.game_map.overworld) {
          return overworld_battleback2_name;
        }
        return null;
      }
    }
    internal string overworld_battleback1_name
    {
      get 
      {
        // Any vehicle at all selects the "Ship" pair; only on foot is terrain consulted.
        if (Globals.game_player.vehicle == null) {
          return normal_battleback1_name;
        }
        return ship_battleback1_name;
      }
    }
    internal string overworld_battleback2_name
    {
      get 
      {
        if (Globals.game_player.vehicle == null) {
          return normal_battleback2_name;
        }
        return ship_battleback2_name;
      }
    }
    internal string normal_battleback1_name
    {
      get 
      {
        // Layer 1 is checked before layer 0; for example, if layer 1 gives an unmatched type and
        // layer 0 is type 26, the result is "DirtField", and if neither matches it is "Grassland".
        if (terrain_battleback1_name(autotile_type(1)) != null) {
          return terrain_battleback1_name(autotile_type(1));
        }
        if (terrain_battleback1_name(autotile_type(0)) != null) {
          return terrain_battleback1_name(autotile_type(0));
        }
        return default_battleback1_name;
      }
    }
    internal string normal_battleback2_name
    {
      get 
      {
        if (terrain_battleback2_name(autotile_type(1)) != null) {
          return terrain_battleback2_name(autotile_type(1));
        }
        if (terrain_battleback2_name(autotile_type(0)) != null) {
          return terrain_battleback2_name(autotile_type(0));
        }
        return default_battleback2_name;
      }
    }
    /// <summary>
    /// Unmatched types return null so the caller can try the next layer; lava types 34 and 35 get
    /// separate floors but share one back layer.
    /// </summary>
    internal string terrain_battleback1_name(rint type)
    {
      switch (type) {
        case 24:
        case 25:
          return "Wasteland";
        case 26:
        case 27:
          return "DirtField";
        case 32:
        case 33:
          return "Desert";
        case 34:
          return "Lava1";
        case 35:
          return "Lava2";
        case 40:
        case 41:
          return "Snowfield";
        case 42:
          return "Clouds";
        case 4:
        case 5:
          return "PoisonSwamp";
        default:
          return null;
      }
    }
    /// <summary>
    /// Also covers types with no floor entry, so on type 20 the back layer is "Forest1" while the
    /// floor falls through to layer 0 or "Grassland".
    /// </summary>
    internal string terrain_battleback2_name(rint type)
    {
      switch (type) {
        case 20:
        case 21:
          return "Forest1";
        case 22:
        case 30:
        case 38:
          return "Cliff";
        case 24:
        case 25:
        case 26:
        case 27:
          return "Wasteland";
        case 32:
        case 33:
          return "Desert";
        case 34:
        case 35:
          return "Lava";
        case 40:
        case 41:
          return "Snowfield";
        case 42:
          return "Clouds";
        case 4:
        case 5:
          return "PoisonSwamp";
        default:
          return null;
      }
    }
    internal string default_battleback1_name
    {
      get {return "Grassland";}
    }
    internal string default_battleback2_name
    {
      get {return "Grassland";}
    }
    internal string ship_battleback1_name
    {
      get {return "Ship";}
    }
    internal string ship_battleback2_name
    {
      get {return "Ship";}
    }
    /// <summary>
    /// z is the map layer index; the lookup is always at the player's current tile.
    /// </summary>
    internal rint autotile_type(rint z)
    {
      return Globals.game_map.autotile_type(Globals.game_player.x, Globals.game_player.y, z);
    }
    public void center_sprite(Sprite sprite)
    {
      // Integer halves: a 640x480 bitmap gets origin (320, 240) and is drawn at the screen centre.
      sprite.ox = sprite.bitmap.width / 2;
      sprite.oy = sprite.bitmap.height / 2;
      sprite.x = Graphics.width / 2;
      sprite.y = Graphics.height / 2;
    }
    public void create_enemies()
    {
      // The troop list is reversed first, so sprites come out in reverse member order, each bound
      // to its enemy.
      enemy_sprites = Globals.game_troop.members.reverse.Collect<Sprite_Battler>((Game_Battler enemy) => { return new Sprite_Battler(viewport1, enemy); });
    }
    [Overwrite]
    internal void create_actors()
    {
      // Slots are sized to the maximum battle party and start without battlers; update_actors
      // binds them each frame.
      rint actors_count = Globals.game_party.max_battle_members;
      actor_sprites = new RList<Sprite_Battler>(actors_count);
      for (rint i = 0; i < actors_count; i += 1) {
        actor_sprites[i] = new Sprite_Battler(viewport1);
      }
    }
    public void create_actors_overwritten_from_file_Yanfly_Party_System()
    {
      actor_sprites = GM.From_To(0, 3).Collect<Sprite_Battler>((rint i) => { return new Sprite_Battler(viewport1); });
    }
    public void create_pictures()
    {
      // Starts empty and is filled lazily by update_pictures, indexed by picture number.
      picture_sprites = new RList<Sprite_Picture>();
    }
    public void create_timer()
    {
      timer_sprite = new Sprite_Timer(viewport2);
    }
    public void dispose()
    {
      dispose_battleback1();
      dispose_battleback2();
      dispose_enemies();
      dispose_actors();
      dispose_pictures();
      dispose_timer();
      // Viewports go last because every sprite disposed above was created on one of them.
      dispose_viewports();
    }
    [Alias("spriteset_battle_dispose_viewports_abe", "dispose_viewports")]
    internal void dispose_viewports()
    {
      spriteset_battle_dispose_viewports_abe();
      viewportPopups.dispose();
    }
    public void spriteset_battle_dispose_viewports_abe()
    {
      viewport1.dispose();
      viewport2.dispose();
      viewport3.dispose();
    }
    public void dispose_battleback1()
    {
      back1_sprite.bitmap.dispose();
      back1_sprite.dispose();
    }
    public void dispose_battleback2()
    {
      back2_sprite.bitmap.dispose();
      back2_sprite.dispose();
    }
    public void dispose_enemies()
    {
      enemy_sprites.each((Sprite_Battler sprite) => { sprite.dispose(); });
    }
    public void dispose_actors()
    {
      actor_sprites.each((Sprite_Battler sprite) => { sprite.dispose(); });
    }
    public void dispose_pictures()
    {
      picture_sprites.each((Sprite_Picture sprite) => { sprite.dispose(); });
    }
    public void dispose_timer()
    {
      timer_sprite.dispose();
    }
    [Alias("spriteset_battle_update_viewports_abe", "update_viewports")]
    internal void update_viewports()
    {
      // The three battle viewports are updated first, then the popups viewport.
      spriteset_battle_update_viewports_abe();
      viewportPopups.update();
    }
    public void update()
    {
      update_battleback1();
      update_battleback2();
      update_enemies();
      update_actors();
      update_pictures();
      update_timer();
      update_viewports();
    }
    public void update_battleback1()
    {
      back1_sprite.update();
    }
    public void update_battleback2()
    {
      back2_sprite.update();
    }
    public void update_enemies()
    {
      enemy_sprites.each((Sprite_Battler sprite) => { sprite.update(); });
    }
    public void update_actors()
    {
      // Rebinding every frame keeps slot i showing party member i even after the party changes
      // mid-battle.
      actor_sprites.Each_with_index((Sprite_Battler sprite, rint i) => { 
        sprite.battler = Globals.game_party.members[i];
        sprite.update();
      });
    }
    public void update_pictures()
    {
      // A sprite is created the first time a picture number appears and reused on later frames.
      Globals.game_troop.screen.pictures.Each((Game_Picture pic) => { 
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
    public void spriteset_battle_update_viewports_abe()
    {
      viewport1.tone.set(Globals.game_troop.screen.tone);
      // Shake is applied as a horizontal origin offset on viewport1 only, so pictures and the
      // timer on viewport2 stay still.
      viewport1.ox = Globals.game_troop.screen.shake;
      viewport2.color.set(Globals.game_troop.screen.flash_color);
      // Alpha is the inverse of brightness: brightness 255 gives alpha 0, brightness 0 gives
      // opaque black.
      viewport3.color.set(0, 0, 0, 255 - Globals.game_troop.screen.brightness);
      viewport1.update();
      viewport2.update();
      viewport3.update();
    }
    internal RList<Sprite_Battler> battler_sprites
    {
      // Enemies come first, then actor slots.
      get {return enemy_sprites.Concat(actor_sprites);}
    }
    internal bool animation
    {
      // True while any enemy or actor sprite is still playing an animation.
      get {return battler_sprites.Any((Sprite_Battler sprite) => { return sprite.animation; });}
    }
    internal bool effect
    {
      // Same check as animation, but for battler sprite effects.
      get {return battler_sprites.Any((Sprite_Battler sprite) => { return sprite.effect; });}
    }
  }
}
