/*
 * Builds a named customer group from an int array: element 1 picks the name, elements 2 onward
 * pick customers, and element 0 is not read.
 */
using UnityEngine;
using System.Collections.Generic;

using main;
using data;
using bririlin.unity.util;

namespace game {
	public class GroupCustomer {
		
		private static AppData apdat_;

		public string name_;
		public List<Customer> list_;

		public GroupCustomer (int[] scr) {
			apdat_ = AppData.GetInstance();
			list_ = new List<Customer>();

			name_ = EventData.EXT_TEXTS[scr[1]];
			for (int i=2; i<scr.Length; i++) {
				list_.Add( apdat_.customerList_[scr[i]] );
			}
			// One member is repeated so the list then holds three entries.
			if (list_.Count == 1) {
				list_.Add( list_[0] );
				list_.Add( list_[0] );
			}
		}

		// 受注可能?
		public bool IsActive () {
			if (list_.Count <= 0) {
				return false;
			}
			return list_[0].find_ == 0;
		}
	}
}
