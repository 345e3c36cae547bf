/*
 * Wraps one database common event, and gives it an interpreter only while it is parallel and its
 * switch is on. refresh creates or drops that interpreter, and update restarts the event's command
 * list each time the interpreter finishes, so an active event runs over and over.
 */
using IO = System.IO;
using GenericsPlus;

namespace RGSS_XNA
{
  public class Game_CommonEvent : IBinarizable
  {
    public RPG.CommonEvent @event;
    public Game_Interpreter interpreter;

    /// <summary>
    /// Has no body. It leaves both fields null for binary_read to fill in.
    /// </summary>
    public Game_CommonEvent()
    {
    }

    public Game_CommonEvent(int common_event_id)
    {
      @event = Globals.data_common_events[common_event_id];
      refresh();
    }

    /// <summary>
    /// An interpreter that already exists is kept, so refreshing during a run does not restart the
    /// script.
    /// </summary>
    public void refresh()
    {
      if (active) {
        if (interpreter == null)
          interpreter = new Game_Interpreter();
      } else {
        interpreter = null;
      }
    }

    internal bool active {
      get {
        return @event.parallel && Globals.game_switches[@event.switch_id];
      }
    }

    public void update()
    {
      if (interpreter != null) {
        if (!interpreter.running)
          interpreter.setup(@event.list);
        interpreter.update();
      }
    }

    public void binary_write(IO.BinaryWriter bw)
    {
      bw.Write(@event);
      bw.Write(interpreter);
    }

    public void binary_read(IO.BinaryReader br)
    {
      br.Read(ref @event);
      br.Read(ref interpreter);
    }
  }
}
