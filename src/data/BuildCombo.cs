/*
 * Describes a building combo loaded from a data stream. One chip model (in targetB_) gives a bonus
 * and another (in targetA_) receives it, and an area rule fires when enough listed models are
 * nearby. Save and Load only call the base class, so these fields come solely from DataLoad.
 */
using System.Collections.Generic;

using system;
using ext;
using ext.util;

using bririlin.unity;
using bririlin.unity.ui;

using game;
using game.map;


namespace data
{

public class BuildCombo : BaseData {

	public const int EFFECT_LENGTH = 2;

	public string name_;
	public int[] targetA_;
	public int[] targetB_;
	public int[][] interest_;

	public int areaNum_;
	public int[] areaModels_;

	public BuildCombo() {
	}

	public override void DataLoad ( StringArrayStream sa ) {
		id_			= sa.GetInt();
		name_		= sa.GetString();
		targetA_	= sa.GetIntArray();
		targetB_	= sa.GetIntArray();
		interest_	= sa.GetDoubleArray();
		areaNum_	= sa.GetInt();
		areaModels_	= sa.GetIntArray();
	}

	public override void NewGame () {
		base.NewGame();
	}

	public bool IsPlusCombo () {
		for (int i = 0; i < interest_.Length; i++) {
			for (int j = 0; j < interest_[i].Length; j++) {
				// True as soon as any interest entry in any row is positive.
				if (0 < interest_[i][j]) { return true; }
			}
		}
		return false;
	}

	// comboしているか
	public bool Check ( ChipModel receive, ChipModel give ) {
		// The giver must appear in targetB_ and the receiver in targetA_; the order of the two
		// arguments matters.
		bool is_ = false;
		for (int i = 0; i < targetB_.Length; i++) {
			if ( targetB_[i] == give.id_ ) { is_ = true; break; }
		}
		if (is_ == false) { return false; }

		is_ = false;
		for (int i = 0; i < targetA_.Length; i++) {
			if ( targetA_[i] == receive.id_ ) { is_ = true; break; }
		}

		return is_;
	}

	// listの中にcomboできるモデルがareaNum_個以上あるか
	public ChipModel CheckArea ( List<MapChip> list ) {
		// An areaNum_ of zero or less turns the area rule off.
		if (areaNum_ <= 0) { return null; }

		int add = 0;
		for (int i = 0; i < areaModels_.Length; i++) {
			int id = areaModels_[i];
			for (int j = 0; j < list.Count; j++) {
				MapChip mc = list[j];
				// Chips are counted per listed model id. With areaNum_ 3, areaModels_ {5,7} and
				// chips of models 5,7,5, the two 5s are counted first and the 7 reaches 3, so
				// model 7 is returned.
				if ( mc.building_.GetModel().id_ == id ) {
					add++;
					if ( areaNum_ <= add ) {
						return mc.building_.GetModel();
					}
				}
			}
		}

		return null;
	}

	public override void Save ( java.io.OutputStream os ) {
		base.Save(os);
	}
	public override void Load ( java.io.InputStream ism ) {
		base.Load(ism);
	}
}

}
