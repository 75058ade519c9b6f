/*
 * Holds a character's name and icon UV offsets and draws that icon from apdat_'s window resource.
 */
using UnityEngine;
using ext.util;
using bririlin.unity.ui;

namespace data {
public class EventChar : BaseData
{
		public string name_;
		public int iconU_;
		public int iconV_;
			
		public EventChar()
		{

		}
	
		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			name_ = sa.GetString();
			iconU_ = sa.GetInt();
			iconV_ = sa.GetInt();
		}
		
		public void Draw(Graphics g, float x, float y, bool left = true)
		{
			// Sprite 45 is used in winter and 43 otherwise, and a right-facing draw uses the next
			// index.
			int idx = apdat_.IsWinter() ? 45 : 43;
			if(!left) idx++;
			ext.util.Lib.DrawSebUV(g, apdat_.resWindow_, idx, x, y, iconU_, iconV_,0,null);
		}

		public void DrawHead(Graphics g, float x, float y, bool left = true)
		{
			// Clips to x-20..x+20 and y-32..y-1 and draws 11 pixels lower, so that only the icon's
			// top part shows.
			g.PushClip(x-20,y-35+3,40,31);
			Draw(g,x,y+8+3,left);
			g.PopClip();
		}
}

}
