/*
 * A thin panel that passes its label, default text, length limit (default 14), input mode (default
 * 2) and item name to MainPanel, and hands both Show overloads to the base unchanged.
 */
using form;
using main;
using kfw.panel;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.common.cfg;
using java.lang;

namespace system.panel
{
	public class InputPanel : MainPanel
	{
		public InputPanel() : base()
		{
		}
		
		public InputPanel( string label, string defaultText, int maxLength = 14, int inputMode = 2, string itemName = null ) 
			: base( label, defaultText, maxLength, inputMode, itemName )
		{
		}
		
		public override string Show( Canvas canvas ) 
		{
			return base.Show( canvas );
		}
		
		public override void Show( Canvas canvas, OnFinishMethod onFinishMethod )
		{
			base.Show( canvas, onFinishMethod );
		}
	}
}
