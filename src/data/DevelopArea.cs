/*
 * Holds one development area record and answers cost and harvest questions about it for the
 * current season and mode. DataLoad reads every field in a fixed order from the stream and must
 * run before any other method, because it fills the arrays the others index. The harvest table is
 * indexed by season, then by entry, and element 0 of each entry is an item id.
 */
using UnityEngine;
using ext.util;

namespace data {
public class DevelopArea : BaseData
{
	public const int ITEM_NONE = -1;
	public const int ITEM_WOOD = 0;
	public const int ITEM_ROCK = 1;

	public const int length = 3;

	public string name_;
	public int developItem_;
	public int[][] chipSet_;
	public int cost_;
	public int[][][] harvest_;
	public int event_;
	public int[][][] customer_;
	public int chipNum_;

	public DevelopArea()
	{
	}


	public override void DataLoad(StringArrayStream sa)
	{
		id_ = sa.GetInt();
		name_ = sa.GetString();
		developItem_ = sa.GetInt();
		chipSet_ = sa.GetDoubleArray();
		cost_ = sa.GetInt();
		harvest_ = sa.GetIntTripleArray();
		event_ = sa.GetInt();
		customer_ = sa.GetIntTripleArray();

		// Only chip cells that are zero or more are counted; for example, rows {0,-1} and {2} give
		// chipNum_ = 2.
		for(int i = 0; i < chipSet_.Length;i++){
			for(int j = 0; j < chipSet_[i].Length;j++){
            	int chip = chipSet_[i][j];
				if(chip < 0) continue;
            	chipNum_++;
			}
		}
	}
	
	/// <summary>
	/// Returns 4 when the game view is wider than it is tall, and 6 otherwise, including a square
	/// view.
	/// </summary>
	public static int ShowMax()
	{
		surface.GameView view = surface.GameView.GetInstance();
		
		int max = 6;
		if( view.GetGameHeight() < view.GetGameWidth() ){
			max = 4;
		}
		return max;
	}
	
	public int[][] GetHarvestList()
	{
		return GetHarvestListSeason(apdat_.GetSeason());
	}

	public int[][] GetHarvestListSeason(int season=-1)
	{
		// A season of -1 means the current season taken from apdat_.
		return harvest_[season == -1 ? apdat_.GetSeason() : season];
	}

	/// <summary>
	/// Merges the harvest ids of all seasons into {id, flags} pairs, ordered by first appearance.
	/// For example, id 5 in seasons 0 and 2 gives {5, SEASON_FLAG[0] | SEASON_FLAG[2]}.
	/// </summary>
	public System.Collections.Generic.List<int[]> GetHarvestAllSeason(){
		System.Collections.Generic.List<int[]> list = new System.Collections.Generic.List<int[]>();
		for(int i=0;i<harvest_.Length;i++){
			for(int j=0;j<harvest_[i].Length;j++){
				int id=harvest_[i][j][0];
				bool flag = true;
				for(int k=0;k<list.Count;k++){
					if(list[k][0]==id){
						flag = false;
						if( (list[k][1]&main.AppData.SEASON_FLAG[i]) ==0){
							list[k][1] |= main.AppData.SEASON_FLAG[i];
						}
						break;
					}
				}
				if(flag){
					list.Add(new int[2]{id,main.AppData.SEASON_FLAG[i]});
				}
			}
		}
		return list;
	}

	public int GetCost()
	{
		int cost = cost_;

		// In hard mode the cost is ten times the base value, so 30 becomes 300.
		if(apdat_.IsHardMode())
		{
			cost *= 10;
		}

		return cost;
	}
}

}
