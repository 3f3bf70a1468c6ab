/*
 * Reads and writes L-vars and runs calculator code through the simulator-side module behind the
 * MobiFlight.Command and MobiFlight.Response client data areas, over SimConnect. OnConnected maps
 * the global areas and asks for this client to be added, and a timer repeats that request every
 * 5000 ms until HandleClientData sees the matching ".Finished" reply. That reply leads to
 * OnClientRegistered, which sets up the client's own command, L-var and response areas, sets
 * IsReady and replays queued subscriptions. Each subscribed L-var gets a slot index that fixes its
 * definition ID, its request ID and its 4-byte offset in the L-var area. The host must pass
 * received client data to HandleClientData.
 */
using Microsoft.FlightSimulator.SimConnect;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using PrilaVex;

namespace CFS2020
	{
	public class CMobiFlight
		{
		private const string CLIENT_NAME = "SmartCIP";
		private const string MF_GLOBAL_COMMAND = "MobiFlight.Command";
		private const string MF_GLOBAL_RESPONSE = "MobiFlight.Response";
		private const string MF_CLIENT_COMMAND = "SmartCIP.Command";
		private const string MF_CLIENT_LVARS = "SmartCIP.LVars";
		private const string MF_CLIENT_RESPONSE = "SmartCIP.Response";
		private const int CDA_MF_GLOBAL_COMMAND = 2000;
		private const int CDA_MF_GLOBAL_RESPONSE = 2001;
		private const int CDA_CLIENT_COMMAND = 2002;
		private const int CDA_CLIENT_LVARS = 2003;
		private const int CDA_CLIENT_RESPONSE = 2004;
		private const int DEF_MF_GLOBAL_COMMAND = 2000;
		private const int DEF_MF_GLOBAL_RESPONSE = 2001;
		private const int DEF_CLIENT_COMMAND = 2002;
		private const int DEF_CLIENT_RESPONSE = 2004;
		private const int DEF_LVAR_BASE = 2100;
		private const int REQ_MF_GLOBAL_RESPONSE = 2000;
		private const int REQ_CLIENT_RESPONSE = 2001;
		private const int REQ_CLIENT_LVARS_BASE = 2100;
		private const int MAX_LVARS = 100;
		private const int STRING_SIZE = 1024;
		private SimConnect _sc;
		/// <summary>
		/// Name to slot. Together with _lvarCallbacks (slot to callback), this makes registering a
		/// name again reuse its slot.
		/// </summary>
		private readonly Dictionary<string,int> _lvarIndex = new Dictionary<string, int> ();
		private readonly Dictionary<int,Action<double>> _lvarCallbacks = new Dictionary<int, Action<double>> ();
		/// <summary>
		/// Holds registrations made while IsReady is false. Neither OnConnected nor ClearLVars
		/// empties it, so queued entries survive a reconnect.
		/// </summary>
		private readonly List<(string varName, Action<double> callback)> _pending = new List<(string varName, Action<double> callback)> ();
		/// <summary>
		/// The next free slot, from 0 up to MAX_LVARS. Slots are handed out in order and only reset
		/// by OnConnected or ClearLVars.
		/// </summary>
		private int _nextLvarIndex;
		private System.Timers.Timer _retryTimer;
		public bool IsReady
			{ get; private set; }
		public void OnConnected ( SimConnect sc )
			{
			_sc = sc;
			// A new connection starts with no slots, so earlier subscriptions are dropped and must
			// be registered again.
			IsReady = false;
			_lvarIndex.Clear ();
			_lvarCallbacks.Clear ();
			_nextLvarIndex = 0;
			try
				{
				sc.MapClientDataNameToID ( MF_GLOBAL_COMMAND, (DEFINITION) CDA_MF_GLOBAL_COMMAND );
				sc.MapClientDataNameToID ( MF_GLOBAL_RESPONSE, (DEFINITION) CDA_MF_GLOBAL_RESPONSE );
				// Both global areas carry one 1024-byte string at offset 0.
				sc.AddToClientDataDefinition ( (DEFINITION) DEF_MF_GLOBAL_COMMAND, 0, STRING_SIZE, 0, 0 );
				sc.AddToClientDataDefinition ( (DEFINITION) DEF_MF_GLOBAL_RESPONSE, 0, STRING_SIZE, 0, 0 );
				sc.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, MFString> ( (DEFINITION) DEF_MF_GLOBAL_RESPONSE );
				// With the DEFAULT flag, every write by the module is delivered, even when the
				// text is unchanged.
				sc.RequestClientData ( (DEFINITION) CDA_MF_GLOBAL_RESPONSE, (DATA_REQUESTS) REQ_MF_GLOBAL_RESPONSE, (DEFINITION) DEF_MF_GLOBAL_RESPONSE,
					SIMCONNECT_CLIENT_DATA_PERIOD.ON_SET, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0 );
				SendGlobalCommand ( "MF.Clients.Add." + CLIENT_NAME );
				}
			catch (Exception)
				{
				}
			_retryTimer?.Stop ();
			_retryTimer?.Dispose ();
			// Any earlier timer is stopped and disposed first, so repeated connects leave only one
			// timer retrying.
			_retryTimer = new System.Timers.Timer ( 5000 );
			_retryTimer.Elapsed += (_, __) => RetryRegistration ();
			_retryTimer.AutoReset = true;
			_retryTimer.Start ();
			}
		private void RetryRegistration ()
			{
			// The timer stops itself once registration has finished or the connection is gone.
			if (IsReady || _sc == null)
				{ _retryTimer?.Stop (); return; }
			try
				{
				// Each mapping is wrapped on its own, so a throw from one still lets the other
				// mapping and the Add command run.
				try { _sc.MapClientDataNameToID ( MF_GLOBAL_COMMAND, (DEFINITION) CDA_MF_GLOBAL_COMMAND ); } catch { }
				try { _sc.MapClientDataNameToID ( MF_GLOBAL_RESPONSE, (DEFINITION) CDA_MF_GLOBAL_RESPONSE ); } catch { }
				SendGlobalCommand ( "MF.Clients.Add." + CLIENT_NAME );
				}
			catch (Exception)
				{
				}
			}
		public void OnDisconnected ()
			{
			_retryTimer?.Stop ();
			_retryTimer?.Dispose ();
			_retryTimer = null;
			_sc = null;
			IsReady = false;
			}
		public void HandleClientData ( SIMCONNECT_RECV_CLIENT_DATA data )
			{
			int reqId = (int) data.dwRequestID;
			if (reqId == REQ_MF_GLOBAL_RESPONSE)
				{
				string resp = ParseString ( data.dwData );
				// Only the exact completion reply for this client counts. Any other global
				// response is ignored.
				if (resp == "MF.Clients.Add." + CLIENT_NAME + ".Finished")
					OnClientRegistered ();
				return;
				}
			if (reqId == REQ_CLIENT_RESPONSE)
				{
				// Client responses are read and then discarded.
				ParseString ( data.dwData );
				return;
				}
			// Request IDs 2100 to 2199 map to slots 0 to 99. For example, request 2103 gives slot
			// 3.
			if (reqId >= REQ_CLIENT_LVARS_BASE && reqId < REQ_CLIENT_LVARS_BASE + MAX_LVARS)
				{
				int idx = reqId - REQ_CLIENT_LVARS_BASE;
				// A slot cleared by ClearLVars has no callback, so a value that arrives late is
				// dropped.
				if (_lvarCallbacks.TryGetValue ( idx, out var cb ) && cb != null)
					cb ( ParseFloat ( data.dwData ) );
				}
			}
		public void RegisterLVar ( string varName, Action<double> callback )
			{
			if (!IsReady)
				{
				// Queued entries are replayed in order. A name queued twice ends with its last
				// callback.
				_pending.Add ( (varName, callback) );
				return;
				}
			SubscribeLVar ( varName, callback );
			}
		public void ClearLVars ()
			{
			if (!IsReady)
				return;
			// The module's list is cleared as well as the local slots, so the next subscription
			// starts again at slot 0 and offset 0.
			SendClientCommand ( "MF.SimVars.Clear" );
			// The slots' definitions are cleared too, so a reused slot gets one datum again.
			for (int idx = 0; idx < _nextLvarIndex; idx++)
				_sc.ClearClientDataDefinition ( (DEFINITION) (DEF_LVAR_BASE + idx) );
			_lvarIndex.Clear ();
			_lvarCallbacks.Clear ();
			_nextLvarIndex = 0;
			}
		public void SetLVar ( string varName, double value )
			{
			if (!IsReady)
				return;
			// The invariant culture keeps a '.' decimal point. For example, 1.5 gives
			// "MF.SimVars.Set.1.5 (>L:NAME, Number)", where some cultures would write "1,5".
			string calc = $"MF.SimVars.Set.{value.ToString ( CultureInfo.InvariantCulture )} (>L:{varName}, Number)";
			SendClientCommand ( calc );
			}
		public void Execute ( string calculatorCode )
			{
			if (!IsReady)
				return;
			SendClientCommand ( "MF.SimVars.Set." + calculatorCode );
			}
		private void OnClientRegistered ()
			{
			if (_sc == null)
				return;
			try
				{
				_sc.MapClientDataNameToID ( MF_CLIENT_COMMAND, (DEFINITION) CDA_CLIENT_COMMAND );
				_sc.MapClientDataNameToID ( MF_CLIENT_LVARS, (DEFINITION) CDA_CLIENT_LVARS );
				_sc.MapClientDataNameToID ( MF_CLIENT_RESPONSE, (DEFINITION) CDA_CLIENT_RESPONSE );
				// Creating an area is wrapped on its own, so a throw here does not stop the rest
				// of the setup.
				try { _sc.CreateClientData ( (DEFINITION) CDA_CLIENT_COMMAND, STRING_SIZE, SIMCONNECT_CREATE_CLIENT_DATA_FLAG.DEFAULT ); } catch { }
				try { _sc.CreateClientData ( (DEFINITION) CDA_CLIENT_RESPONSE, STRING_SIZE, SIMCONNECT_CREATE_CLIENT_DATA_FLAG.DEFAULT ); } catch { }
				_sc.AddToClientDataDefinition ( (DEFINITION) DEF_CLIENT_COMMAND, 0, STRING_SIZE, 0, 0 );
				_sc.AddToClientDataDefinition ( (DEFINITION) DEF_CLIENT_RESPONSE, 0, STRING_SIZE, 0, 0 );
				_sc.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, MFString> ( (DEFINITION) DEF_CLIENT_RESPONSE );
				// With the CHANGED flag, a response is delivered only when its content differs
				// from the last one.
				_sc.RequestClientData ( (DEFINITION) CDA_CLIENT_RESPONSE, (DATA_REQUESTS) REQ_CLIENT_RESPONSE, (DEFINITION) DEF_CLIENT_RESPONSE,
					SIMCONNECT_CLIENT_DATA_PERIOD.ON_SET, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.CHANGED, 0, 0, 0 );
				// IsReady must be true before the replay, because SendClientCommand does nothing
				// while it is false.
				IsReady = true;
				foreach (var (varName, callback) in _pending)
					SubscribeLVar ( varName, callback );
				_pending.Clear ();
				}
			catch (Exception)
				{
				}
			}
		private void SubscribeLVar ( string varName, Action<double> callback )
			{
			// Registering a known name only swaps its callback. No new slot is taken and no Add
			// command is sent.
			if (_lvarIndex.ContainsKey(varName))
				{
				_lvarCallbacks[_lvarIndex[varName]] = callback;
				return;
				}
			// Past 100 slots, further names get no slot and no callback.
			if (_nextLvarIndex >= MAX_LVARS)
				{
				return;
				}
			int idx = _nextLvarIndex++;
			int defId = DEF_LVAR_BASE + idx;
			int reqId = REQ_CLIENT_LVARS_BASE + idx;
			_lvarIndex[varName] = idx;
			_lvarCallbacks[idx] = callback;
			// Slot idx reads the 4 bytes at offset idx*4, so slot 3 reads bytes 12 to 15. Slot
			// order and the order of Add commands advance together.
			_sc.AddToClientDataDefinition ( (DEFINITION) defId, (uint) (idx * 4), 4, 0, 0 );
			_sc.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, MFFloat> ( (DEFINITION) defId );
			_sc.RequestClientData ( (DEFINITION) CDA_CLIENT_LVARS, (DATA_REQUESTS) reqId, (DEFINITION) defId,
				SIMCONNECT_CLIENT_DATA_PERIOD.ON_SET, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.CHANGED, 0, 0, 0 );

			SendClientCommand ( "MF.SimVars.Add.(L:" + varName + ", Number)" );
			}
		private void SendGlobalCommand ( string cmd )
			{
			if (_sc == null)
				return;
			try
				{
				_sc.SetClientData ( (DEFINITION) CDA_MF_GLOBAL_COMMAND, (DEFINITION) DEF_MF_GLOBAL_COMMAND,
					SIMCONNECT_CLIENT_DATA_SET_FLAG.DEFAULT, 0, MakeString ( cmd ) );
				}
			catch (Exception)
				{
				}
			}
		private void SendClientCommand ( string cmd )
			{
			if (_sc == null || !IsReady)
				return;
			try
				{
				_sc.SetClientData ( (DEFINITION) CDA_CLIENT_COMMAND, (DEFINITION) DEF_CLIENT_COMMAND,
					SIMCONNECT_CLIENT_DATA_SET_FLAG.DEFAULT, 0, MakeString ( cmd ) );
				}
			catch (Exception)
				{
				}
			}
		/// <summary>
		/// The buffer is zero-filled and at most 1023 bytes are copied, so the last byte always
		/// stays a zero terminator. Longer text is cut off, possibly in the middle of a multi-byte
		/// UTF-8 character.
		/// </summary>
		private static MFString MakeString ( string s )
			{
			var mf = new MFString { Data = new byte[STRING_SIZE] };
			var bytes = Encoding.UTF8.GetBytes ( s );
			Array.Copy ( bytes, mf.Data, Math.Min ( bytes.Length, STRING_SIZE - 1 ) );
			return mf;
			}
		/// <summary>
		/// Accepts the struct, a raw byte array, or an object array whose first item is either of
		/// these. It decodes up to the first zero byte. Anything else, or a throw, yields an empty
		/// string.
		/// </summary>
		private static string ParseString ( object dwData )
			{
			try
				{
				if (dwData is MFString mf)
					{
					int end = Array.IndexOf ( mf.Data, (byte) 0 );
					return Encoding.UTF8.GetString ( mf.Data, 0, end < 0 ? mf.Data.Length : end );
					}
				if (dwData is byte[] raw)
					{
					int end = Array.IndexOf ( raw, (byte) 0 );
					return Encoding.UTF8.GetString ( raw, 0, end < 0 ? raw.Length : end );
					}
				if (dwData is object[] arr && arr.Length > 0)
					{
					if (arr[0] is MFString mf2)
						return ParseString ( mf2 );
					if (arr[0] is byte[] b2)
						{
						int end = Array.IndexOf ( b2, (byte) 0 );
						return Encoding.UTF8.GetString ( b2, 0, end < 0 ? b2.Length : end );
						}
					}
				}
			catch (Exception)
				{
				}
			return string.Empty;
			}
		/// <summary>
		/// Unrecognised data yields 0, which cannot be told apart from a real zero value.
		/// </summary>
		private static float ParseFloat ( object dwData )
			{
			if (dwData is MFFloat mf)
				return mf.Value;
			if (dwData is object[] arr && arr.Length > 0)
				{
				if (arr[0] is MFFloat mf2)
					return mf2.Value;
				}
			return 0;
			}
		/// <summary>
		/// Packed sequential layout makes each struct match its definition byte for byte: a 4-byte
		/// float, or a 1024-byte array.
		/// </summary>
		[StructLayout ( LayoutKind.Sequential, Pack = 1 )]
		private struct MFFloat
			{
			public float Value;
			}
		[StructLayout ( LayoutKind.Sequential, Pack = 1 )]
		private struct MFString
			{
			[MarshalAs ( UnmanagedType.ByValArray, SizeConst = STRING_SIZE )]
			public byte[] Data;
			}
		}
	}
