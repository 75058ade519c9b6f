/*
 * Runs an install-bonus exchange and persists its results. Init captures the current application,
 * form manager and app data into static fields and resets per-session state; it must run before
 * LaunchBonusFlow, which uses those statics. LaunchBonusFlow packs the layout, rate table, receipt
 * history and per-game flags into a payload, hands it to IbHelper, and passes any returned bonus
 * through ExecuteApplyBonus into Provisioning. Provisioning merges the bonus into the receipt
 * records and retries a full save. Load and Write round-trip the same records through two byte
 * slots of a SecureProperty.
 */
using System;
using bririlin.common.cfg;
using system.form;
using bririlin.unity.io;
using bririlin.unity.system;
using bririlin.unity.util;
using form;
using main;
using surface;
using bririlin.unity.ui;
using bririlin.unity.form;
using java.io;
using java.lang;
using java.util;
using JT = java.lang.JThread;
using JS = java.lang.JSystem;
using Exception = System.Exception;

namespace system.install.ui
{
	public abstract class InstallManager
	{
		// ランチ時に設定されるべき値↓
		internal static int LAYOUT_ID = 0;
		public static string BONUS_NAME = "ﾎﾞｰﾅｽ";
		internal static int BONUS_MAX = 100;
		
		// ランチ時に設定されるべき値↑
		
		public const int REQUEST_CODE = 11000;
		
		// 起動画面のバージョン
		public const int LAYOUT_PIRATE_TASTE = 0;
		public const int LAYOUT_SOCIAL_TASTE_FOR_CARD_CHANGE = 1;
		public const int LAYOUT_SOCIAL_TASTE_FOR_SOCIAL = 2;
		public const int LAYOUT_CARD_CHANGE_TASTE = 3;
		public const int LAYOUT_SOCIAL_TASTE_DAY_OF_WEEK = 4;
		public const int LAYOUT_BRIRILIN_POINT_TASTE = 5;
		
		/// <summary>
		/// Values of state_; Provisioning only moves between STATE_NONE and 0, and STATE_PROVISION
		/// is not assigned anywhere in this class.
		/// </summary>
		public const int STATE_NONE = -1;
		public const int STATE_RECEIVE = 0; // IBから受け取ること
		public const int STATE_PROVISION = 1; // IBから受け取ったものの適用が完了した状態
		
		// インストール情報部
		public const int INSTALLSAVEP_END = 0;
		public const int INSTALLSAVEI_FALG = 0;
		public const int INSTALLSAVEI_END = 1;
		public const int INSTALLSAVEL_END = 0;
		public const int INSTALLSAVES_END = 0;
		/// <summary>
		/// Indices into installSave_.bins: slot 0 holds PackInstallBinalyData output and slot 1
		/// holds PackGameAppliStateList output.
		/// </summary>
		public const int INSTALLSAVEB_INSTALL_BONUS = 0;
		public const int INSTALLSAVEB_GAME_APPLI_STATE_LIST = 1;
		public const int INSTALLSAVEB_END = 2;
		
		public static readonly SecureProperty[] defInstallSaveP_ = new SecureProperty[] {
		};
		public static readonly int[] defInstallSaveI_ = new int[] {
			0,
		};
		public static readonly long[] defInstallSaveL_ = new long[] {
		};
		public static readonly string[] defInstallSaveS_ = new string[] {
		};
		/// <summary>
		/// Built with dimensions {INSTALLSAVEB_END, 0}, giving the two byte slots their starting
		/// values.
		/// </summary>
		public static readonly byte[][] defInstallSaveB_ = JTool.MakeArray<byte[][]>( new int[] { INSTALLSAVEB_END, 0 } );
		
		/// <summary>
		/// Byte values for hasReceivedToday_, which is written into the payload and into save slot
		/// 0.
		/// </summary>
		private const sbyte YES = 0;
		private const sbyte NO = 1;
		
		internal static InstallManager instance_;
		
		internal SecureProperty installSave_;
		internal static IApplication app_;
		internal static FormManager fm_;
		internal static AppData apdat_;
		
		/// <summary>
		/// Set to NO by Init and otherwise changed only by UnpackInstallBonusBinalyData.
		/// </summary>
		internal sbyte hasReceivedToday_;
		/// <summary>
		/// Newest receipt time seen; Provisioning only ever raises it.
		/// </summary>
		internal long lastReceivedTimeMillis_;
		
		private IbHelper helper_;
		private IbResult ibResult_;
		private BonusItem ibBonus_;
		
		private int state_;
		
		/// <summary>
		/// One entry per gid, kept unique by Provisioning through SearchInstallDataInfo.
		/// </summary>
		private Vector<InstallDataInfo> installList_;
		
		// フラグ情報テーブル
		private Vector<GameAppliState> gameAppliStateList_;
		
		internal InstallManager()
		{
			installSave_ = new SecureProperty( defInstallSaveP_, defInstallSaveI_, defInstallSaveL_, defInstallSaveS_, defInstallSaveB_ );
		}
		
		/// <summary>
		/// Each inner array is one level of rate values. An override returning null makes
		/// WriteSendData send only the marker byte 1 instead of a table.
		/// </summary>
		internal  virtual int[][] GetBonusItemRateTable()
		{
			if ( LAYOUT_ID == LAYOUT_BRIRILIN_POINT_TASTE ) {
				return new int[][] { new int[]{ 100 } };
			}
			return new int[][] { new int[]{ 0, 100 }, new int[] { 100, 300 } };
		}
		
		public virtual void Init()
		{
			app_ = IApplication.GetCurrentApp();
			fm_ = (FormManager) app_.GetFormManager();
			apdat_ = AppData.GetInstance();
			
			hasReceivedToday_ = NO;
			lastReceivedTimeMillis_ = 0;
			
			ibResult_ = null;
			ibBonus_ = null;
			
			state_ = STATE_NONE;
			
			installList_ = new Vector<InstallDataInfo>();
			gameAppliStateList_ = new Vector<GameAppliState>();
		}
		
		public static InstallManager GetInstance()
		{
			return instance_;
		}
		
		/// <summary>
		/// Layout in order: PID, package name, table marker (0 plus the table, or 1), bonus name,
		/// received-today byte, last receipt time, LAYOUT_ID, cheat byte, state_, BONUS_MAX, then
		/// install entries and game states. The default table writes marker 0, count 2, then
		/// 2,0,100 and 2,100,300.
		/// </summary>
		private  byte[] WriteSendData()
		{
			BririlinService ks = BririlinService.GetInstance();
			ByteArrayOutputStream baos = new ByteArrayOutputStream();
			
			StreamUtil.WriteInt( baos, Config.PID );
			StreamUtil.WriteString( baos, app_.GetPackageName() );
			int[][] rateTable = GetBonusItemRateTable();
			if ( rateTable != null ) {
				StreamUtil.WriteByte( baos, 0 );
				StreamUtil.WriteInt( baos, rateTable.Length );
				
				for ( int i = 0; i < rateTable.Length; i++ ) {
					int[] level = rateTable[i];
					StreamUtil.WriteInt( baos, level.Length );
					for ( int j = 0; j < level.Length; j++ ) {
						StreamUtil.WriteInt( baos, level[j] );
					}
				}
			} else { 
				StreamUtil.WriteByte( baos, 1 ); // 現行方式
			}
			StreamUtil.WriteString( baos, BONUS_NAME );
			StreamUtil.WriteByte( baos, hasReceivedToday_ );
			StreamUtil.WriteLong( baos, lastReceivedTimeMillis_ );
			StreamUtil.WriteInt( baos, LAYOUT_ID );
			// Uses the same convention as YES/NO: 0 when the service reports a cheater, 1
			// otherwise.
			StreamUtil.WriteByte( baos, ks.IsCheater() ? (sbyte)0 : (sbyte)1 );
			StreamUtil.WriteInt( baos, state_ );
			StreamUtil.WriteInt( baos, BONUS_MAX );
			
			PackInstallDataInfo( baos );
			PackGameAppliStateList( baos );
			
			byte[] da = baos.ToByteArray();
			
			Log.Info ( "[writeSendData] GameDataRecord.Data size is "+ da.Length + "bytes." );
			return da;
		}
		
		// インストールボーナス選択画面は済んでいる前提のメソッド。
		// ただし、厳密に新規か済みか判定はしていない。
		public  bool LaunchBonusFlow()
		{
			// Reserve saving stays off for the whole exchange; the finally block always saves and
			// turns it back on, even when an exception escapes.
			BririlinBase kb = BririlinBase.GetInstance();
			IbHelper helper = GetIbHelper();
			
			try {
				kb.SetReserveSaveEnable( false );
				
				if ( BririlinClub.FinishActivity() ) {
					fm_.Push( new InstallForm( 2 ) );
					fm_.DrawAllForms( true );
					
					// Shows InstallForm(2) for one second before the exchange starts when
					// FinishActivity returns true.
					JT.Sleep( 1000 );
					InstallForm.close_ = true;
					
					fm_.Pop();
				}
				// Cleared so that only values set by this call's callback are examined below.
				ibResult_ = null;
				ibBonus_ = null;
				
				SecureString ss = IntentUtil.PackSendData( WriteSendData() );
				
				helper.LaunchBonusFlow( ss, REQUEST_CODE, (IbResult result, BonusItem bonus) => {
						ibResult_ = result;
						ibBonus_ = bonus;	
					}, null );
				
				// The callback stores the result in fields. If the result is still null after
				// LaunchBonusFlow returns, the flow counts as cancelled and returns false.
				if ( ibResult_ == null ) {
					return false; // キャンセル
				}
				
				// A failed result is turned into an IOException and caught straight away. Response
				// -2 pushes InstallForm(1). The exception is rethrown only when no bonus arrived,
				// so a failed result that still carries a bonus is applied anyway.
				try {
					if ( !ibResult_.IsSuccess() ) {
						throw new System.IO.IOException( ibResult_.GetResponse() + "," + ibResult_.GetMessage() );
					}
				} catch ( System.IO.IOException e ) {
					if ( ibResult_ != null ) {
						int response = ibResult_.GetResponse();
						
						switch ( response ) {
						case -2:
							fm_.Push( new InstallForm( 1 ) );
							break;
						}
					}
					if ( ibBonus_ == null ) {
						throw e;
					}
				}
				
				ExecuteApplyBonus( ibBonus_ );
			} finally {
				kb.Save();
				kb.SetReserveSaveEnable( true );
			}
			
			return true;
		}
		
		/// <summary>
		/// ゲームへの付与します。
		/// </summary>
		public  virtual bool ExecuteApplyBonus( BonusItem item )
		{

			if ( item.GetBonusValue() > BONUS_MAX ) {
				item.ClampBonusValue( BONUS_MAX );
			}
			
			Provisioning( item );
			
			return true;
		}
		
		/// <summary>
		/// Linear search by gid; returns null when no entry matches.
		/// </summary>
		private InstallDataInfo SearchInstallDataInfo( int gid )
		{
			for ( int i = 0; i < installList_.Size(); i++ ) {
				var idi = installList_.ElementAt( i );
				
				if ( idi.gid_ == gid ) {
					return idi;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Merges only when item equals the bonus held from the last exchange, then clears ibBonus_
		/// so a repeated call does not merge twice. The save loop runs for any item.
		/// </summary>
		public  virtual void Provisioning( BonusItem item )
		{
			if ( ibBonus_ != null && item != null && item.Equals( ibBonus_ ) ) {
				if ( ibBonus_.GetReceivedTimeMillis() > lastReceivedTimeMillis_ ) {
					lastReceivedTimeMillis_ = ibBonus_.GetReceivedTimeMillis();
				}
				// Only two transitions happen: STATE_NONE to 0 when the bonus state is 0, and 0
				// back to STATE_NONE when it is -1. Every other combination leaves state_
				// unchanged.
				if ( state_ == STATE_NONE && ibBonus_.GetState() == 0 ) {
					state_ = 0;
				} else if ( state_ == 0 && ibBonus_.GetState() == STATE_NONE ) {
					state_ = STATE_NONE;
				}
				
				InstallDataInfo idi = SearchInstallDataInfo( ibBonus_.GetInstallDataGid() );
				if ( idi == null ) {
					idi = new InstallDataInfo( ibBonus_.GetInstallDataGid(), ibBonus_.GetReceivedTimeMillis() );
					installList_.Add( idi );
				} else {
					idi.gottenTime_ = ibBonus_.GetReceivedTimeMillis();
				}
				
				// Replaces the whole list with the bonus's list rather than merging entries.
				gameAppliStateList_ = ibBonus_.gameAppliStateList_;
				
				ibBonus_ = null;
			}
			
			var ks = BririlinService.GetInstance();
			// Up to three SaveAll attempts, with a GC and a 500 ms sleep after each failure. If
			// the third attempt fails, the loop ends without reporting an error.
			for ( int i = 0; i < 3; i++ ){
				try {
					ks.SaveAll();
				} catch ( Exception ) {
					JS.Gc();
					try {
						JT.Sleep( 500 );
					} catch ( System.Threading.ThreadAbortException e2 ) {
						if ( Config.PRINT ){
							Log.Info( e2 );
						}
					}
					continue;
				}
				break;
			}
		}
		
		/// <summary>
		/// Creates the helper on first use and keeps it afterwards. ibResult_ is cleared only on
		/// that first creation.
		/// </summary>
		private IbHelper GetIbHelper()
		{
			if ( helper_ != null ) {
				return helper_;
			}
				
			ibResult_ = null;
			
			helper_ = new IbHelper();
			helper_.EnableDebugLogging( Config.PRINT );
			
			return helper_;
		}
		
		/// <summary>
		/// Starts from a fresh default property before loading. If a slot is empty, the fields it
		/// would fill keep their current values.
		/// </summary>
		public  void Load( byte[] data )
		{
			installSave_ = new SecureProperty( defInstallSaveP_, defInstallSaveI_, defInstallSaveL_, defInstallSaveS_, defInstallSaveB_ );
			installSave_.Load( data );
			
			UnpackInstallBonusBinalyData();
			UnpackGameAppliStateList();
		}
		
		/// <summary>
		/// Service flag 1 is turned on before the records are packed into slots 0 and 1.
		/// </summary>
		public  byte[] Write()
		{
			BririlinService ks = BririlinService.GetInstance();
			if ( !ks.Check( 1 ) ) {
				ks.On( 1 );
			}
			
			installSave_.bins[0] = PackInstallBinalyData();
			installSave_.bins[1] = PackGameAppliStateList();
			
			return installSave_.ToByteArray();
		}
		
		public  void NewGame( bool take )
		{
		}
		
		public  void LoadGame( byte[] data )
		{
		}
		
		/// <summary>
		/// Sets service flag 2097152 if unset and returns an empty array.
		/// </summary>
		public  byte[] WriteGame()
		{
			ByteArrayOutputStream baos = null;
			try {
				baos = new ByteArrayOutputStream();
				
				BririlinService ks = BririlinService.GetInstance();
				if ( !ks.Check( 2097152 ) ) {
					ks.On( 2097152 );
				}
				
				return baos.ToByteArray();
			} finally {
				if ( baos != null ) {
					baos.Close();
					baos = null;
				}
			}
		}
		
		/// <summary>
		/// Pairs a gid with the time its bonus was last received. The no-argument constructor
		/// exists for UnpackInstallDataInfo, which fills the fields from the stream.
		/// </summary>
		internal class InstallDataInfo
		{
			internal int gid_;
			internal long gottenTime_;
			
			internal  InstallDataInfo() : this( 0, 0 )
			{
			}
			
			internal InstallDataInfo( int gid, long timeMillis )
			{
				gid_ = gid;
				gottenTime_ = timeMillis;
			}
		}
		
		// IBとのやりとり部の保存系メソッド
		private  void PackInstallDataInfo( OutputStream os )
		{
			StreamUtil.WriteShort( os, (short)installList_.Size() );
			for ( int i = 0; i < installList_.Size(); i++ ) {
				InstallDataInfo idi = installList_.ElementAt( i );
				StreamUtil.WriteInt( os, idi.gid_ );
				StreamUtil.WriteLong( os, idi.gottenTime_ );
			}
		}
		
		/// <summary>
		/// Replaces the list rather than appending, so loading twice does not duplicate entries.
		/// </summary>
		private  void UnpackInstallDataInfo( InputStream stream )
		{
			installList_ = new Vector<InstallDataInfo>();
			
			int size = StreamUtil.ReadShort( stream );
			for ( int i = 0; i < size; i++ ) {
				InstallDataInfo idi;
				idi = new InstallDataInfo();
				idi.gid_ = StreamUtil.ReadInt( stream );
				idi.gottenTime_ = StreamUtil.ReadLong( stream );
				
				installList_.Add ( idi );
			}
		}
		
		/// <summary>
		/// Slot 0 layout: received-today byte, last receipt time long, state_ int, then the install
		/// entries. UnpackInstallBonusBinalyData reads it back in the same order.
		/// </summary>
		private  byte[] PackInstallBinalyData()
		{
			ByteArrayOutputStream baos = null;
			byte[] dat;
			try {
				baos = new ByteArrayOutputStream();
				StreamUtil.WriteByte( baos, hasReceivedToday_ );
				StreamUtil.WriteLong( baos, lastReceivedTimeMillis_ );
				StreamUtil.WriteInt( baos, state_ );
				
				PackInstallDataInfo( baos );
				
				dat = baos.ToByteArray();
			} finally {
				if ( baos != null ) {
					baos.Close();
					baos = null;
				}
			}
			
			return dat;
		}
		
		/// <summary>
		/// Returns without change when slot 0 is null or empty.
		/// </summary>
		private  void UnpackInstallBonusBinalyData()
		{
			ByteArrayInputStream bais = null;
			try {
				if ( installSave_.bins[0] == null || installSave_.bins[0].Length == 0 ) return;
				bais = new ByteArrayInputStream( installSave_.bins[0] );
				if ( bais.Available() > 0 ) {
					hasReceivedToday_ = StreamUtil.ReadByte( bais );
					lastReceivedTimeMillis_ = StreamUtil.ReadLong( bais );
					state_ = StreamUtil.ReadInt( bais );
					
					UnpackInstallDataInfo( bais );
				}
				
				bais.Close();
			} finally {
			}
		}
		
		/// <summary>
		/// Same layout as the byte[] overload: an int count, then 8 bytes per state. It is used
		/// inside the request payload.
		/// </summary>
		private  void PackGameAppliStateList( ByteArrayOutputStream baos )
		{
			try {
				StreamUtil.WriteInt( baos, gameAppliStateList_.Size() );
				foreach ( GameAppliState state in gameAppliStateList_ ) {
					state.Serialize( baos );
				}
			} finally {
				if ( baos != null ) {
					baos.Close();
					baos = null;
				}
			}
		}
		
		private  byte[] PackGameAppliStateList()
		{
			ByteArrayOutputStream baos = null;
			try {
				baos = new ByteArrayOutputStream();
				StreamUtil.WriteInt( baos, gameAppliStateList_.Size() );
				foreach ( GameAppliState state in gameAppliStateList_ ) {
					state.Serialize( baos );
				}
				
				return baos.ToByteArray();
			} finally {
				if ( baos != null ) {
					baos.Close();
					baos = null;
				}
			}
		}
		
		/// <summary>
		/// Leaves the current list untouched when slot 1 is empty. Otherwise it reads gid and flag
		/// inline, matching GameAppliState.Serialize.
		/// </summary>
		private  void UnpackGameAppliStateList()
		{
			ByteArrayInputStream bais = null;
			byte[] dat = installSave_.bins[1];
			
			if ( dat == null || dat.Length == 0 ) return;
				
			try {
				bais = new ByteArrayInputStream( dat );
				if ( bais.Available() > 0 ) {
					gameAppliStateList_ = new Vector<GameAppliState>();
					
					int num = StreamUtil.ReadInt( bais );
					for ( int i = 0; i < num; i++ ) {
						GameAppliState gas = new GameAppliState();
						gas.gid_ = StreamUtil.ReadInt( bais );
						gas.flag_ = StreamUtil.ReadInt( bais );
						
						gameAppliStateList_.Add( gas );
					}
				}
				
				bais.Close();
			} finally {
			}
		}
		
		/// <summary>
		/// Both log helpers stay silent unless Config.PRINT is set.
		/// </summary>
		internal  void LogDebug( string msg )
		{
			if ( Config.PRINT )
			{
				Log.Info( "InstallManager: " + msg );
			}
		}

		internal  void LogError( string msg ) 
		{
			if ( Config.PRINT ) {
				Log.Error( "InstallManager error: " + msg );
			}
		}

		/// <summary>
		/// Per-game flags keyed by gid. FLAG_INSTALL_KCP_RECEIVED is bit 0x1 within flag_.
		/// Serialize and Deserialize each handle two ints.
		/// </summary>
		public class GameAppliState
		{
			public const int FLAG_INSTALL_KCP_RECEIVED = 0x1;
			
			public int gid_;
			public int flag_;
			
			public  GameAppliState()
			{
				gid_ = 0;
				flag_ = 0;
			}
			
			public void Serialize( OutputStream os )
			{
				StreamUtil.WriteInt( os, gid_ );
				StreamUtil.WriteInt( os, flag_ );
			}
			
			public void Deserialize( InputStream stream )
			{
				gid_ = StreamUtil.ReadInt( stream );
				flag_ = StreamUtil.ReadInt( stream );
			}
		}
	}
}
