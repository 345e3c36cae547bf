/*
 * One-line, 160-wide window that shows the party's gold with the currency unit. The text starts 4
 * px in and is 8 px narrower than the contents.
 */
using RGSS_XNA;

namespace RGSS_XNA
{
	class Window_Gold : Window_Base {
	
		internal Window_Gold() {
		this.initialize();
	}
	public void initialize() {
		base.initialize(0, 0, window_width, fitting_height(1));
		refresh();
	}

	internal int window_width { get {
			return 160;
		} }
	
	public override void refresh() {
		contents.clear();
		draw_currency_value(value, currency_unit, 4, 0, contents.width - 8);
	}
	
	internal int value { get {
			return Globals.game_party.gold;
		} }

	internal string currency_unit { get {
			return Vocab.currency_unit;
		} }
		internal override Window_Base open() {
			// Redraws before opening so the amount shown is current.
			refresh();
			return base.open();
		}
	}
}
