/*
 * Groups the input controls bound to one command into three typed lists, and builds the table that
 * maps each command to its group. Add sorts each value by its runtime type, so one brace list can
 * mix sticks, keys and buttons. Setup fills an RDictionary with such groups and stores it in
 * Input.input_mapping. Enumeration reads the lists back.
 */
using System.Collections.Generic;
using GenericsPlus;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using RGSS_XNA;                                                          
using System.Collections;
namespace RGSS_XNA
{
  /// <summary>
  /// Implementing IEnumerable together with a public Add method is what lets C# collection
  /// initializers such as new CommandList() { ... } compile.
  /// </summary>
  public class CommandList : IEnumerable<object>
  {
    public List<Sticks> sticks;
    public List<Keys> keys;
    public List<Buttons> buttons;

    public CommandList() 
    {
      sticks = new List<Sticks>();
      keys = new List<Keys>();
      buttons = new List<Buttons>();
    }
    /// <summary>
    /// Becomes true once Buttons.Back is added and then stays true; in Setup only the B command
    /// sets it.
    /// </summary>
    public bool backButton;
    /// <summary>
    /// Values of any other type are dropped without error, and duplicates are kept.
    /// </summary>
    public void Add(object control)
    {
      if (control is Sticks)
      {
        this.sticks.Add((Sticks)control);
      }
      else if (control is Keys)
      {
        this.keys.Add((Keys)control);
      }
      else if (control is Buttons)
      {
        this.backButton = this.backButton || ((Buttons)control == Buttons.Back);
        this.buttons.Add((Buttons)control);
      }
    }
    
    /// <summary>
    /// Replaces the whole mapping on each call. A control may serve several commands, as
    /// RightStickLeft does under both B and START. Commands that hold only Sticks.False get no keys
    /// or buttons.
    /// </summary>
    public static void Setup()
    {
      var imapping = new RDictionary<Command, CommandList>();
      imapping.Add(Command.DOWN, new CommandList() { Sticks.LeftStickDown, Buttons.DPadDown });
      imapping.Add(Command.LEFT, new CommandList() { Sticks.LeftStickLeft, Buttons.DPadLeft });
      imapping.Add(Command.RIGHT, new CommandList() { Sticks.LeftStickRight, Buttons.DPadRight });
      imapping.Add(Command.UP, new CommandList() { Sticks.LeftStickUp, Buttons.DPadUp });
      imapping.Add(Command.A, new CommandList() { Sticks.RightStickRight, Buttons.X });
      imapping.Add(Command.B, new CommandList() { Sticks.RightStickLeft, Buttons.Back, Buttons.B });
      imapping.Add(Command.C, new CommandList() { Sticks.RightStickResting, Buttons.A });
      imapping.Add(Command.X, new CommandList() { Sticks.False });
      imapping.Add(Command.Y, new CommandList() { Sticks.False });
      imapping.Add(Command.Z, new CommandList() { Sticks.False });
      imapping.Add(Command.L, new CommandList() { Sticks.RightStickUp });
      imapping.Add(Command.R, new CommandList() { Sticks.RightStickDown });
      imapping.Add(Command.SHIFT, new CommandList() { Sticks.False });
      imapping.Add(Command.CTRL, new CommandList() { Sticks.False });
      imapping.Add(Command.ALT, new CommandList() { Sticks.False });
      imapping.Add(Command.START, new CommandList() { Sticks.RightStickLeft });
      imapping.Add(Command.F5, new CommandList() { Sticks.False });
      imapping.Add(Command.F6, new CommandList() { Sticks.False });
      imapping.Add(Command.F7, new CommandList() { Sticks.False });
      imapping.Add(Command.F8, new CommandList() { Sticks.False });
      imapping.Add(Command.F9, new CommandList() { Sticks.False });

      Input.input_mapping = imapping;
    }


    /// <summary>
    /// Yields by kind, not in insertion order: { Buttons.X, Sticks.RightStickRight } yields the
    /// stick first, then the button.
    /// </summary>
    public IEnumerator<object> GetEnumerator()
    {
      foreach (var s in sticks) yield return s;
      foreach (var k in keys) yield return k;
      foreach (var b in buttons) yield return b;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }


}
