/*
 * A networked player object. Initialize spawns it through Photon with the slot and the owning
 * PhotonPlayer as instantiation data. OnPhotonInstantiate reads that data on every client: it
 * records the local instance, readies the master client before the game starts and registers the
 * player with Game. SetReady sets the ready flag locally and broadcasts an RPC, so every client
 * reruns Game.CheckGameState. The name is streamed in OnPhotonSerializeView, and static helpers
 * find players, expose the local ready flag and store the local callsign.
 */
using UnityEngine;
using System.Linq;
using Xenoshyft;

namespace Xenoshyft
{
	[RequireComponent(typeof(PhotonView))]
	public class Player : Photon.MonoBehaviour
	{
		/// <summary>
		/// Indexed by gameIndex in color; valid slots are 0 to 3.
		/// </summary>
		static Color[] playerColors = new Color[]
		{
			Color.cyan,
			new Color(0.0f, 0.7372549f, 0.1882353f, 1.0f),
			Color.yellow,
			new Color(0.91764706f, 0.0f, 1.0f, 1.0f)
		};

		public string name;
		PhotonPlayer _photonPlayer; // Not serialized since it's automatically set by instantiation
		public bool _ready;

		// local only
		public bool muted = false;

		// game only
		public int gameIndex;

		public static Player localPlayer;


		#region Properties
		public bool ready
		{
			get { return _ready; }
			protected set
			{
				_ready = value;
			}
		}
		#endregion

		#region Player Factory Method
		public static void Initialize( int slot )
		{
			if( PhotonNetwork.room == null )
			{
				Debug.LogError( "ERROR! Tried to initialize a player outside a room!" );
				return;
			}

			// A leftover local player is destroyed first, so localPlayer can point to the new
			// instance.
			if( localPlayer )
			{
				Debug.LogWarning( "LocalPlayer existed before Initialize call" );
				GameObject.Destroy( localPlayer.gameObject );
				localPlayer = null;
			}
			// The order of the instantiation data matters: OnPhotonInstantiate reads the slot from
			// index 0 and the PhotonPlayer from index 1.
			PhotonNetwork.Instantiate( "Game/Player", Vector3.zero, Quaternion.identity, 0, new object[] { slot, PhotonNetwork.player } );
		}

		void OnPhotonInstantiate( PhotonMessageInfo info )
		{
			Debug.Log( "PLAYER OnPhotonInstantiate" );
			if( photonView.isMine )
			{
				Debug.Log( "Player is Mine!" );
				localPlayer = this;
			}

			// Setting photonPlayer also renames the GameObject and copies the player's name into
			// name.
			photonPlayer = photonView.instantiationData[1] as PhotonPlayer;

			// The master client is automatically readied
			if( photonPlayer.isMasterClient && Game.currentPhase == GamePhase.PRE_GAME )
			{
				ready = true;
			}

			int slot = (int)photonView.instantiationData[0];
			gameIndex = slot;
			Game.AddPlayer( this, (int)photonView.instantiationData[0] );
		}
		#endregion

		#region Methods

		public void SetReady( bool ready = true )
		{
			// Skips the RPC when the value is unchanged. The local value is set at once and set
			// again when the RPC arrives, since PhotonTargets.All includes the sender.
			if( ready == this.ready ) return;
			this.ready = ready;
			photonView.RPC( "RPC_Ready", PhotonTargets.All, ready );
		}

		[PunRPC]
		void RPC_Ready( bool ready )
		{
			this.ready = ready;
			Game.CheckGameState();
		}

		void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info )
		{
			// Serialize with ref writes on the owner and reads on every other client, so both
			// branches can make the same call.
			if( stream.isWriting )
			{
				stream.Serialize( ref name );
			}
			else
			{
				stream.Serialize( ref name );
			}
		}

		/// <summary>
		/// A function to remove a player from the game
		/// </summary>
		public void Kick()
		{
			if( !PhotonNetwork.isMasterClient )
			{
				Debug.LogError( "Non-master client tried to kick someone!" );
				return;
			}

			PhotonNetwork.CloseConnection( photonPlayer );
		}
		#endregion

		public static Player PlayerFor( PhotonPlayer pp )
		{
			// Matches on each player's PhotonPlayer and skips destroyed entries; returns null when
			// no player matches.
			foreach( Player p in Game.instance.players )
			{
				if( p && ( pp == p.photonPlayer ) )
					return p;
			}
			return null;
		}

		#region Properties

		public bool IsMe { get { return photonView.isMine; } }

		public static bool Ready
		{
			// These static shortcuts act on the local player and need localPlayer to be set.
			get { return localPlayer.ready; }
			set { localPlayer.SetReady( value ); }
		}

		public PhotonPlayer photonPlayer
		{
			get { return _photonPlayer; }
			set
			{
				_photonPlayer = value;
				gameObject.name = "Player - " + _photonPlayer.name;
				name = _photonPlayer.name;
			}
		}

		public Color color
		{
			get { return playerColors[gameIndex]; }
		}
		#endregion

		#region Photon Callbacks

		void OnMasterClientSwitched( PhotonPlayer newMasterClient )
		{
			// Shouldn't happen, but just in case, the master client is automatically readied
			if( newMasterClient == photonPlayer && Game.instance && Game.currentPhase == GamePhase.PRE_GAME )
			{
				ready = true;
			}
		}

		public void Destroy()
		{
			// Only the master client removes the player from Game; on other clients this does
			// nothing.
			if( PhotonNetwork.isMasterClient )
				Game.RemovePlayer( this );
		}
		#endregion

		#region Static Properties
		public static string LocalPlayerName
		{
			get
			{
				string name = PlayerPrefs.GetString( "callsign" );
				// A callsign that fails the censor check reads as empty, and the stored value is
				// left unchanged.
				if( !Censor.ApproveText( name ) )
				{
					name = string.Empty;
				}
				return name;
			}
			set
			{
				PlayerPrefs.SetString( "callsign", value );
				// Also sets the Photon player name, which other clients see.
				PhotonNetwork.playerName = value;
			}
		}
		#endregion
	}

}
