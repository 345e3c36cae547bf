/*
 * Holds one command entry: the text shown, a symbol string, an enabled flag and an extra object
 * carried with it.
 */
using RGSS_XNA;

namespace RGSS_XNA
{
	class WindowCommand {
		internal string name;
		internal string symbol;
		internal bool enabled;
		internal object ext;

		internal WindowCommand(string name, string symbol, bool enabled, object ext) {
			this.name = name;
			this.symbol = symbol;
			this.enabled = enabled;
			this.ext = ext;
		}
	}
}
