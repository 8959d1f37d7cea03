using System;

namespace Velbebex.VehicleCommunications.Rp1210
{
	public class J1939AddressClaimFrame
	{

		public J1939AddressClaimFrame()
		{
		}

		/// <summary>
		/// Gets or sets a value indicating whether to block until claim is successful or fails
		/// </summary>
		public bool BlockUntilDone { get; set; } = false;

		/// <summary>
		/// Gets or sets the NAME for this ECU in little endian format
		/// </summary>
		public EcuName EcuName { get; set; } = new EcuName();

		/// <summary>
		/// Gets or sets the address that you wish to negotiate
		/// </summary>
		public int AddressToClaim
		{
			get
			{
				return internalAddressToClaim;
			}
			set
			{
				// Limited to 0 to 255 so the byte cast in ToArray keeps the whole value.
				if ( value < 0 || value > byte.MaxValue )
				{
					throw new System.ArgumentOutOfRangeException( "Address can not be less than 0" );
				}

				internalAddressToClaim = value;
			}
		}

		/// <summary>
		/// Takes an array to create a J1939ClaimAddress object
		/// </summary>
		/// <param name="value">Your byte array</param>
		/// <returns>A new J1939ClaimAddress Object</returns>
		public static J1939AddressClaimFrame FromArray( byte[] value )
		{
			var ecuName = new byte[ 8 ];

			// Layout is byte 0 address, bytes 1 to 8 NAME and byte 9 flag. Only 0 in byte 9 means
			// block, and value needs at least 10 bytes.
			var retVal = new J1939AddressClaimFrame { AddressToClaim = value[ 0 ], BlockUntilDone = value[ 9 ] == 0 };

			for ( var i = 0; i < 8; i++ )
			{
				ecuName[ i ] = value[ i + 1 ];
			}

			retVal.EcuName = Velbebex.VehicleCommunications.Rp1210.EcuName.FromArray( ecuName );

			return retVal;
		}

		/// <summary>
		/// Returns a byte array representing this in little endian format
		/// </summary>
		/// <returns>A byte array object</returns>
		public byte[] ToArray()
		{
			var ecuName = this.EcuName.ToArray();
			var retVal = new byte[ 10 ];

			retVal[ 0 ] = (byte) this.AddressToClaim;
			// 0 requests blocking and 2 does not. FromArray reads any nonzero flag as
			// non-blocking, so the two methods round-trip.
			retVal[ 9 ] = (byte) ( BlockUntilDone == true ? 0 : 2 );

			for ( var i = 0; i < ecuName.Length; i++ )
			{
				retVal[ i + 1 ] = ecuName[ i ];
			}

			return retVal;
		}

		private int internalAddressToClaim;
	}
}
