/*
 * Runs the billing restore flow on a background thread and shows a connecting indicator until it
 * finishes. Init sets result_ to -1 and starts the thread, which sets result_ to 1 or 0 and may
 * fill message_. Update polls result_ each frame, then pushes next_ and the message if present and
 * pops this form.
 */
using form;
using system.billing.ui;
using java.lang;
using bririlin.unity.ui;
using bririlin.unity.form;
using bririlin.unity.util;

namespace system.form
{

    /// <summary>復元画面。</summary>
    public class RestoreForm : global::form.MyFormBase
    {
        /// <summary>唯一のＩＤ。</summary>
        public const int FORMID_RESTORE = 906;

        /// <summary>
        /// Optional form pushed once the restore finishes; null means nothing follows.
        /// </summary>
        private FormBase next_;
        private string message_;

        /// <summary>コンストラクタ。</summary>
        public RestoreForm(FormBase next = null) : base(FORMID_RESTORE)
        {
            next_ = next;
        }

        /// <summary>特有の文字列化。</summary>
        public override string ToString()
        {
            return "RestoreForm";
        }

        /// <summary>初期化。</summary>
        public override bool Init()
        {
            base.Init();
			SetSoftLabel(string.Empty, string.Empty);

			// -1 marks the flow as still running, and both Draw and Update key off this value.
			result_ = -1;			
            JThread thread = new JThread(new System.Threading.ThreadStart(delegate() {
            	BillingManager manager = BillingManager.GetInstance();
				// message_ is filled through the out argument before result_ changes, so by the
				// time Update sees a result the message has been set.
				result_ = manager.CallRestoreFlow(out message_) ? 1 : 0;
            }));
            thread.Start();
            return true;
        }

        /// <summary>描画。</summary>
        public override void Draw(Graphics g)
        {
            base.Draw(g);
			if(result_ == -1) {
				ConnectForm.DrawConnect(g);
            }
        }
        /// <summary>ループ更新。</summary>
        public override bool Update()
        {
            base.Update();
			if(result_ != -1) {
				// next_ is pushed before the message, and both are pushed before Pop removes this
				// form.
				if (next_ != null) {
					Push(next_);
				}
                if (message_ != null) {
                    Push(message_);
                }
                return Pop();
            }
            return true;
        }
        
        public override bool CheckMainWindow()
        {
            return false;
        }
    }
}
