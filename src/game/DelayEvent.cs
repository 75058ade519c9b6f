/*
 * Holds one delayed event record and stores it as a fixed binary sequence; Save and Load handle
 * the same seven fields in the same order, so changing one without the other shifts every later
 * read from the stream.
 */
using UnityEngine;
using bririlin.unity.ui;
using bririlin.unity.util;
using java.lang;
using java.io;
using data;
using ext.util;
using main;

namespace game {
	public class DelayEvent {
		
		public int eventID_;
		public int exeLine_;
		public sbyte active_;
		public int delayFrame_;
		public int charIndex_;

		/// <summary>
		/// The single-argument constructor also uses -99, so records made without a char type carry
		/// the same value.
		/// </summary>
		public int charType_ = -99;
		public string repParam_ = string.Empty;

		public DelayEvent () {
		}

		public DelayEvent (int eventID) {
			_init( eventID, -99, 0, string.Empty );
		}

		public DelayEvent (int eventID, int charType, int charIndex, string repPara) {
			_init( eventID, charType, charIndex, repPara );
		}

		/// <summary>
		/// Leaves exeLine_, active_ and delayFrame_ at zero.
		/// </summary>
		private void _init (int eventID, int charType, int charIndex, string repPara) {
			eventID_ = eventID;
			charType_ = charType;
			charIndex_ = charIndex;
			repParam_ = repPara;
		}

		public void Save (OutputStream os) {
			StreamUtil.WriteInt( os, eventID_ );
			StreamUtil.WriteInt( os, exeLine_ );
			StreamUtil.WriteByte( os, active_ );
			StreamUtil.WriteInt( os, delayFrame_ );
			StreamUtil.WriteInt( os, charType_ );
			StreamUtil.WriteInt( os, charIndex_ );
			StreamUtil.WriteString( os, repParam_ );
		}

		/// <summary>
		/// Overwrites every field, whichever constructor made the object.
		/// </summary>
		public void Load (InputStream var_is) {
			eventID_ = StreamUtil.ReadInt( var_is );
			exeLine_ = StreamUtil.ReadInt( var_is );
			active_ = StreamUtil.ReadByte( var_is );
			delayFrame_ = StreamUtil.ReadInt( var_is );
			charType_ = StreamUtil.ReadInt( var_is );
			charIndex_ = StreamUtil.ReadInt( var_is );
			repParam_ = StreamUtil.ReadString( var_is );
		}
	}
}
