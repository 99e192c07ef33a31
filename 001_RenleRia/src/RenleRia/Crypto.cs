/*
 * Wraps a native library for hashing, RC4 and MD5, and adds managed helpers for random salts and
 * hex conversion. String calls go straight to the native entry points. The byte-array calls copy
 * the data into unmanaged memory, let the native code rewrite it and copy the result back into the
 * caller's array. hexify_bytes and dehexify_string convert between byte arrays and upper-case hex
 * text, two characters per byte.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using RenleRia.File;
using RenleRia.Utility;

namespace RenleRia
{
	public class Crypto
	{
		#region Private Variables
		protected const int SALT_LENGTH			= 3;
		protected const int RANDOM_SALT_MIN		= 0;
		protected const int RANDOM_SALT_MAX		= 15;
		protected const int CHAR_START_NUM		= 48;
		protected const float ARC4_STR_LENGTH_DECODED_DIV	= 0.5f;
		protected const int ARC4_EVEN_BIT_CHECKER			= 1;
		/// <summary>
		/// Indexed by a character's code minus CHAR_START_NUM, after the input is upper-cased, to
		/// give that hex digit's 4-bit value.
		/// </summary>
		protected static readonly byte[] hex_lookup			= new byte[]{ 0,1,2,3,4,5,6,7,
//		                                                         48,49,50,51,52,53,54,55
			                                                      8,9,0,0,0,0,0,0,
//		                                                         56,57,58 .. 63
			                                                  0,   10,11,12,13,14,15 };
			                                                //64,65,66,67,68,69,70
		private static readonly RNGCryptoServiceProvider s_salt_rng = new RNGCryptoServiceProvider();
		#endregion

		#region DLLImports
		// CRYPT
		[DllImport("renleria", EntryPoint="_renleria_crypt")]
		private static extern string _renleria_crypt( string key, string[] data, int num_items );
		
		// RC4
		[DllImport("renleria", EntryPoint="_renleria_arc4_encrypt")]
		private static extern string _renleria_arc4_encrypt( string key, string data );
		
		[DllImport("renleria", EntryPoint="_renleria_arc4_decrypt")]
		private static extern string _renleria_arc4_decrypt( string key, string data );
		
		[DllImport("renleria", EntryPoint="_renleria_arc4_byte_decrypt")]
		private static extern int _renleria_arc4_byte_decrypt( string key, ref IntPtr data, int data_len );
		
		[DllImport("renleria", EntryPoint="_renleria_arc4_byte_encrypt")]
		private static extern int _renleria_arc4_byte_encrypt( string key, ref IntPtr data, int data_len );

		// MD5
		[DllImport ("renleria", EntryPoint="_renleria_md5_string")]
		private static extern string _renleria_md5_string( string str_to_hash );
		#endregion
		
		#region Protected Variables
		/// <summary>
		/// Pool of characters the salt is drawn from.
		/// </summary>
		protected static readonly char[] s_key_codes =
		{
			'F', '0', 'E', '1', 'D', '2', 'C', '3', 'B', '4', 'A', '5', '9', '6', '8', '7'
		};
		#endregion
		
		#region Public Methods
		public static string generate_crypt_salt()
		{
			// Three chars with the last set to '\0', so the returned string has length 3 with a
			// NUL after the two random characters.
			char[] salt = new char[SALT_LENGTH];
			salt[SALT_LENGTH - 1] = '\0';
			salt[0] = s_key_codes[ random_salt_index() ];
			salt[1] = s_key_codes[ random_salt_index() ];
			
			return new string( salt );
		}

		// Picks an index in [RANDOM_SALT_MIN, RANDOM_SALT_MAX) without modulo bias
		private static int random_salt_index()
		{
			int range = RANDOM_SALT_MAX - RANDOM_SALT_MIN;
			// Bytes at or above limit are redrawn so every index is equally likely; with range 15,
			// 256 % 15 is 1, limit is 255 and only byte 255 is rejected.
			int limit = 256 - ( 256 % range );
			byte[] b = new byte[1];
			do
			{
				s_salt_rng.GetBytes( b );
			}
			while( b[0] >= limit );
			
			return RANDOM_SALT_MIN + ( b[0] % range );
		}
		
		public static string gc_hash_crypt( string key, string[] data )
		{
			// data.Length is passed as the item count, so data must not be null.
			return _renleria_crypt( key, data, data.Length );
		}

		public static string gc_rc4_decrypt( string key, string encoded )
		{
			return _renleria_arc4_decrypt( key, encoded );
		}
		
		// Converts a byte array into a byte string ( 0xFF = 2 chars )
		public static string hexify_bytes( byte[] data )
		{
			if( data == null )
				return String.Empty;
			
			StringBuilder builder = new StringBuilder();
			for( int i = 0; i < data.Length; ++i )
			{
				// X2 pads to two upper-case digits, so {0x0A, 0xFF} becomes "0AFF".
				builder.AppendFormat("{0:X2}", data[i]);
			}
			
			return builder.ToString();
		}
		
		// Converts a byte string into a byte array
		public static byte[] dehexify_string( string data )
		{
			// Null, empty or odd-length input returns null, since each byte needs exactly two
			// characters.
			if( String.IsNullOrEmpty( data ) || ( data.Length & ARC4_EVEN_BIT_CHECKER ) != GCConstants.ZERO )
				return null;
			
			// All bytes and hex codes require upper A-F
			data = data.ToUpper();
			
			// Conversion Buffer
			byte[] buffer = new byte[(int)(data.Length * ARC4_STR_LENGTH_DECODED_DIV)];
			// Example: "0aff" is upper-cased to "0AFF", gets a 2-byte buffer and yields {0x0A,
			// 0xFF}.
			int buffer_index = 0;
			
			for( int str_index = 0; str_index < data.Length; ++str_index )
			{
				// 1 byte comes from 2 chars from A-F0-9
				// Shift by 4 to put first chunk on upper 4 bits
				byte upper = hex_lookup[data[str_index++] - CHAR_START_NUM];
				// The post-increment above plus the loop's own increment make each pass consume
				// two characters and write one byte.
				byte lower = hex_lookup[data[str_index] - CHAR_START_NUM];
				buffer[buffer_index++] = (byte)( upper << 4 | lower );
			}
			
			return buffer;
		}
		
		public static string gc_rc4_encrypt( string key, string decoded )
		{
			return _renleria_arc4_encrypt( key, decoded );
		}
		
		// Works on a simple byte array. The array is the same and will be updated in place
		public static bool gc_rc4_byte_encrypt( byte[] data, string key )
		{
			GCLogging.log_trace( "Entered gc_rc4_byte_decrypt" );
			// ptr is passed by ref, so the native call may hand back a different buffer; whatever
			// ptr then holds is freed on both paths.
			IntPtr ptr = Marshal.AllocHGlobal( data.Length );
			Marshal.Copy( data, 0, ptr, data.Length );
			
			int new_data_length = _renleria_arc4_byte_encrypt( key, ref ptr, data.Length );
			// A zero length means the native call failed; data is left untouched and false is
			// returned.
			if( new_data_length == 0 )
			{
				Marshal.FreeHGlobal( ptr );
				return false;
			}
			
			GCLogging.log_trace("Copying " + new_data_length.ToString() + " bytes" );
			// Only the returned count of bytes is copied back over the start of data.
			Marshal.Copy( ptr, data, 0,  new_data_length );
			Marshal.FreeHGlobal( ptr );
			
			return true;
		}

		// Decrypts a byte array using rc4
		public static bool gc_rc4_byte_decrypt( byte[] data, string key )
		{
			GCLogging.log_trace( "Entered gc_rc4_byte_decrypt" );
			// Same in-place sequence as gc_rc4_byte_encrypt: copy out, call the native byte
			// routine, copy back the returned count and free the buffer.
			IntPtr ptr = Marshal.AllocHGlobal( data.Length );
			Marshal.Copy( data, 0, ptr, data.Length );
			
			int new_data_length = _renleria_arc4_byte_encrypt( key, ref ptr, data.Length );
			if( new_data_length == 0 )
			{
				Marshal.FreeHGlobal( ptr );
				return false;
			}
			
			GCLogging.log_trace("Copying " + new_data_length.ToString() + " bytes" );
			Marshal.Copy( ptr, data, 0,  new_data_length );
			Marshal.FreeHGlobal( ptr );
			
			return true;
		}

		/// <summary>
		/// Returns whatever string the native MD5 routine produces.
		/// </summary>
		public static string gc_md5( string to_encrypt )
		{
			return _renleria_md5_string( to_encrypt );
		}
		#endregion
	}
}
