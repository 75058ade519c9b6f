using bririlin.common.cfg;
using bririlin.unity.ui;

namespace kfw.panel
{
	// A text input panel: the default text edited through the device's input, at most maxLength characters.
	public class MainPanel
	{
		// The input mode of a panel for a name (any characters).
		public const int KEY_OPERATOR_LENGTH = 2;

		readonly string text_;
		readonly int maxLength_;
		readonly int inputMode_;

		public MainPanel() : this(string.Empty, string.Empty, 14, KEY_OPERATOR_LENGTH, null)
		{
		}

		public MainPanel(string label, string defaultText, int maxLength, int inputMode, string itemName)
		{
			text_ = defaultText ?? string.Empty;
			maxLength_ = maxLength;
			inputMode_ = inputMode;
		}

		public virtual string Show(Canvas canvas)
		{
			string text = canvas.ImeOnBlock(text_, inputMode_, 1) ?? text_;
			return text.Length > maxLength_ ? text.Substring(0, maxLength_) : text;
		}

		public virtual void Show(Canvas canvas, OnFinishMethod onFinishMethod)
		{
			string text = Show(canvas);
			if (onFinishMethod != null) onFinishMethod(text);
		}
	}
}
