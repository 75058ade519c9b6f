using System;

namespace bririlin.unity.ui
{
	// A modal message box of the device. The console player has no one to press a button,
	// so Show prints the dialog and answers with the button that changes nothing (OK, No or Cancel).
	public class Dialog
	{
		public const int DIALOG_YESNO = 3;
		public const int DIALOG_YESNOCANCEL = 4;

		public const int BUTTON_OK = 1;
		public const int BUTTON_CANCEL = 2;
		public const int BUTTON_NO = 8;

		readonly int type_;
		readonly string title_;
		string text_ = "";

		public Dialog(int type, string title)
		{
			type_ = type;
			title_ = title;
		}

		public void SetText(string text) { text_ = text; }

		public int Show()
		{
			int answer = type_ == DIALOG_YESNO ? BUTTON_NO : type_ == DIALOG_YESNOCANCEL ? BUTTON_CANCEL : BUTTON_OK;
			Console.WriteLine("[dialog] " + title_ + ": " + text_.Replace("\n", " ") + " -> " + answer);
			return answer;
		}
	}
}
