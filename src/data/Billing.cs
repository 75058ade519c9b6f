/*
 * Holds one purchasable shop product loaded from a data stream, along with its purchase state, and
 * grants its contents to the player. SearchNewMark links each product in the global list to a
 * sales item whose product id contains its productID_, then reports whether any eligible item
 * still needs a new mark. Each script_ row starts with a type code; SetGet applies every row once,
 * while CheckGet grants only what the player lacks. CheckGet then opens a receive form if anything
 * was granted.
 */
using system;
using system.billing;
using system.billing.ui;
using ext;
using ext.util;

using bririlin.unity;
using bririlin.unity.form;
using bririlin.unity.ui;
using bririlin.unity.util;

using game;
using game.map;


using data;
namespace data
{

public class Billing : BaseData {
	public static string[] SCR_LIST = {
		"高速解禁",
		"収穫物",
		"大会ｱｲﾃﾑ",
		"ﾏｯﾌﾟﾁｯﾌﾟ",
		"秘書"
	};

	public const int SCR_HIGH_SPEED	= 0;
	public const int SCR_HARVEST	= 1;
	public const int SCR_ITEM		= 2;
	public const int SCR_CHIP		= 3;
	public const int SCR_HISYO		= 4;

	public string name_;
	public string typeName_;
	public string explain_;
	public string productID_;
	public int tapjoyPrice_;
	public sbyte once_;
	public int rank_;
	public int thumbnail_;
	public int eventIcon_;
	/// <summary>
	/// Each row is { type, args... }, where type is one of the SCR_ constants; chip rows are {
	/// SCR_CHIP, model id, count } and secretary rows are { SCR_HISYO, index }.
	/// </summary>
	public int[][] script_; // 種類 { 内容 }
	public int eventID_;

	public SecureInt purchased_ = 0;
	public SecureInt consumNum_ = 0;
	public BillingItem item_;

	public bool IsPurchased () {
		return purchased_ != 0;
	}

	/// <summary>
	/// The purchase count always rises, but when once_ is 1 the product is never flagged as owned,
	/// so it can be bought again and consumNum_ counts the buys.
	/// </summary>
	public void Purchase () {
		consumNum_++;
		if (once_ == 1) { return; }
		purchased_ = 1;
	}

	public int GetEventID () {
		return eventID_;
	}

	public static bool SearchNewMark () {
		MyBilling billing = MyBilling.GetInstance();
		BillingItem[] list = billing.GetSales();

		// First pass links each product to the first sales item that matches; a product with no
		// match keeps whatever item_ it already had.
		for (int i = 0; i < apdat_.billingList_.Length; i++) {
			Billing bill = apdat_.billingList_[i];
			if (bill == null) { continue; }

			for (int j = 0; j < list.Length; j++) {
				if (bill.CheckProduct(list[j]) == true) {
					bill.item_ = list[j];
					break;
				}
			}
		}

		for (int i = 0; i < apdat_.billingList_.Length; i++) {
			Billing bill = apdat_.billingList_[i];
			if (bill == null) { continue; }
			if (bill.item_ == null) { continue; }
			if (bill.CheckRank() == false) { continue; }
			if (bill.item_.GetState() == 1) { continue; }
			// Products are skipped if unlinked, above the player's rank, or in sales state 1; the
			// first remaining one whose new_ is 0 makes the result true.
			if (bill.new_ == 0) { return true; }
		}

		return false;
	}



	public override void DataLoad (StringArrayStream sa) {
		id_				= sa.GetInt();
		name_			= sa.GetString();
		typeName_		= sa.GetString();
		explain_		= sa.GetString();
		productID_		= sa.GetString();
		tapjoyPrice_	= sa.GetInt();
		once_			= sa.GetByte();
		rank_			= sa.GetInt();
		thumbnail_		= sa.GetInt();
		eventIcon_		= sa.GetInt();
		script_			= sa.GetDoubleArray();
		eventID_		= sa.GetInt();
	}

	public bool CheckProduct (BillingItem item) {
		if (item == null) { return false; }
		// This is a substring test, so a productID_ of "gem" matches the sales id "pack.gem10".
		return item.GetProductId().Contains(productID_);
	}

	public bool CheckRank () {
		// A negative rank means there is no requirement; otherwise rank_ 3 passes only once
		// rankNum_ is 4 or more.
		if (rank_ < 0) { return true; }
		return rank_ < apdat_.player_.rankNum_;
	}

	public void Draw (Graphics g, float x, float y, bool thumbnail = true) {
		Image img = apdat_.resShop_.img[thumbnail? thumbnail_: eventIcon_];
		// The image is drawn at half scale; it is the thumbnail by default and the event icon when
		// thumbnail is false.
		g.PushMatrix( Matrix.Scale(0.5f, 0.5f, 0f, 0f) );
		g.DrawImage(img, x, y);
		g.PopMatrix();
	}

	public bool CheckHighSpeed () {
		// Only the first script row is examined.
		int[] ary = script_[0];
		return ary[0] == SCR_HIGH_SPEED && apdat_.IsOpenHighSpeed();
	}

	public void SetGet () {
		for (int i = 0; i < script_.Length; i++) {
			int[] ary = script_[i];
			int type = ary[0];

			// SCR_HARVEST and SCR_ITEM rows have no effect here.
			if (type == SCR_HIGH_SPEED) {
				apdat_.sysSave_.ints[11] = 1;

			} else if (type == SCR_CHIP) {
				int mId = ary[1];
				int num = ary[2];

				apdat_.chipModelList_[mId].Add(num);

			} else if (type == SCR_HISYO) {
				Hisyo hisyo = apdat_.hisyoList_[ ary[1] ];
				hisyo.Buy();
			}
		}
	}

	public void CheckGet (FormBase fm) {
		bool is_ = false;
		for (int i = 0; i < script_.Length; i++) {
			int[] ary = script_[i];
			int type = ary[0];

			if (type == SCR_HIGH_SPEED) {
				if (apdat_.IsOpenHighSpeed() == false) {
					is_ = true;
					apdat_.sysSave_.ints[11] = 1;
				}

			} else if (type == SCR_CHIP) {
				int mId	= ary[1];
				int num	= ary[2];

				// For repeatable products the expected count grows per purchase, e.g. 2 per buy
				// with consumNum_ 3 gives 6.
				if (once_ == 1) { num *= consumNum_; }

				// The owned count is stock plus placed buildings of that model on the current map;
				// with stock 1 and 2 placed that gives 3, so 6 expected adds 3.
				int id = apdat_.chipModelList_[mId].GetNum();

				Map map = apdat_.player_.GetCurrentMap() as Map;
				foreach (Building build in map.buildAll_) {
					ChipModel model = build.GetModel() as ChipModel;
					if (model.id_ == mId) { id++; }
				}

				int add = num - id;
				if (0 < add) {
					is_ = true;
					apdat_.chipModelList_[mId].Add(add);
				}

			} else if (type == SCR_HISYO) {
				Hisyo hisyo = apdat_.hisyoList_[ ary[1] ];
				if (hisyo.IsPurchased() == false) {
					is_ = true;
					hisyo.Buy();
				}
			}
		}

		// The receive form appears only when something was actually granted and a form was
		// supplied.
		if (is_ == true && fm != null) {
			fm.Push( form.SubForm.CreateReceiveBilling(this) );
		}
	}



	public Billing () {
	}
}

}
