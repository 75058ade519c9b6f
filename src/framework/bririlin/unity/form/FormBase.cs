using bririlin.unity.surface;
using bririlin.unity.ui;

namespace bririlin.unity.form
{
	// A screen of the game. The manager calls Init when the form first comes to the top,
	// Resume when it comes back to the top, Update while it is on top, Finish when it is removed.
	public class FormBase
	{
		int id_;
		internal FormManagerBase manager_;
		internal bool inited_;

		public FormBase(int id)
		{
			id_ = id;
		}

		public int GetId() { return id_; }

		public bool IsAlive() { return manager_ != null; }

		// Open and on top.
		public bool Active() { return manager_ != null && manager_.GetTopForm() == this; }

		public virtual bool Init() { return true; }

		public virtual bool Update() { return true; }

		public virtual void Draw(Graphics g) { }

		public virtual bool Resume() { return true; }

		public virtual bool Finish() { return true; }

		// A touch value's type is its upper 16 bits; a form answers the types it knows.
		public virtual int GetTouchValue(int type, int index)
		{
			throw new UIException(type);
		}

		public virtual void SetTouchValue(int type, int value)
		{
			throw new UIException(type);
		}

		// False when the form has handled the event itself.
		public virtual bool OnTouchEvent(TouchEvent e) { return true; }

		// Opens a form just above this one.
		public bool Push(FormBase form)
		{
			return manager_ != null ? manager_.Push(this, form) : FormManagerBase.current_.Push(form);
		}

		public bool Pop()
		{
			return manager_ == null || manager_.Pop(this);
		}
	}
}
