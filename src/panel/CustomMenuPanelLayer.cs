/*
 * Changes only the constructors of kfw.panel.MainPanel, which pass on the label and default text
 * with a length of 14 unless one is given, plus KEY_OPERATOR_LENGTH and null; both Show overrides
 * simply call the base versions.
 */
using bririlin.common.cfg;
using bririlin.unity.ui;
using kfw.panel;

namespace panel {
    public class MainPanel : kfw.panel.MainPanel {

        public MainPanel() {
        }

        public MainPanel(string label, string defaultText) : base(label, defaultText, 14, KEY_OPERATOR_LENGTH, null) {
        }

        public MainPanel(string label, string defaultText, int maxLength) : base(label, defaultText, maxLength, KEY_OPERATOR_LENGTH, null) {
        }

        public override string Show(Canvas canvas) {
            return base.Show(canvas);
        }

        public override void Show(Canvas canvas, OnFinishMethod onFinishMethod) {
            base.Show(canvas, onFinishMethod);
        }
    }
}
