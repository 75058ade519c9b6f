/*
 * Keeps one lazily created notification manager. At construction, push is enabled only if a scene
 * object named TapjoyUnity has a TapjoyComponent whose Android push key is not blank. Each batch
 * of received values is read and removed.
 */
using System;
using UnityEngine;
using form;
using main;
using surface;
using bririlin.common.cfg;
using bririlin.unity.system.notification.ui;

namespace system.notification
{
	public class MyNotify : bririlin.unity.system.notification.ui.NotifyManager
	{
		private MyNotify()
		{
			GameObject tapjoyUnityObject = GameObject.Find( "TapjoyUnity" );
			if ( tapjoyUnityObject != null ) {
				TapjoyUnity.Internal.TapjoyComponent script = tapjoyUnityObject.GetComponent < TapjoyUnity.Internal.TapjoyComponent > ();
				if ( script != null 
				    && script.settings.AndroidSettings.PushKey.Trim().Length > 0 )
				{
					SetPushEnable ( true );
				}
			}
		}
		
		public static MyNotify GetInstance ()
		{
			if ( instance_ == null ) {
				instance_ = new MyNotify ();
			}
			return (MyNotify)instance_;
		}
		
		public override void OnNotify()
		{
		}
		
		public override void OnReceiveValue ()
		{
			// Runs from the last index down so that removing index i never shifts the indices
			// still to visit.
			for ( int i = GetValuesNum() - 1; i >= 0; i-- ) {
				string value = GetValue ( i );
				RemoveValues( new int[] { i } );
			}
		}
	}
}
