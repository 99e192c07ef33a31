/*
 * Keeps a hashtable of settings that is read from and written to a file as JSON, optionally
 * RC4-encrypted with a string key through Crypto. load_file and create_file bind the object to a
 * path and drop any settings it held before reading or writing the file. set_setting and
 * clear_setting change the table in memory and mark it dirty. save_file writes only when dirty,
 * while save_file_as forces a write to a new path. Most failures are logged and returned as false
 * rather than thrown.
 */
using System;
using System.IO;
using System.Text;
using RenleRia.Utility;
using RenleRia.Errors;

namespace RenleRia.File
{
	public class GCJsonFile
	{
		protected string m_file_path			= string.Empty;
		protected string m_key					= string.Empty;
		/// <summary>
		/// Decides whether read_settings and write_settings pass the text through Crypto's RC4
		/// calls with m_key.
		/// </summary>
		protected bool m_encrypted;
		/// <summary>
		/// True while the table has changes not yet written; save_file skips writing while it is
		/// false.
		/// </summary>
		protected bool m_dirty;
		protected System.Collections.Hashtable m_settings = new System.Collections.Hashtable();

		#region Public Methods
		public GCJsonFile(){}
		/// <summary>
		/// Loads at once; if loading fails the object keeps an empty table and the failure is only
		/// logged.
		/// </summary>
		public GCJsonFile( string file_path, bool encrypted = false, string key = null )
		{
			m_settings = new System.Collections.Hashtable();
			m_dirty = false;
			load_file( file_path, encrypted, key );
		}

		protected bool read_settings()
		{
			try
			{
				FileStream filestream = System.IO.File.OpenRead(m_file_path);
				byte[] bytes = new byte[filestream.Length];
				// The whole file is read in one call, and a short read returns false.
				int bytes_read = filestream.Read( bytes, 0, (int)filestream.Length );
				GCLogging.log_debug("Read Bytes:" + Encoding.UTF8.GetString( bytes ) );
				filestream.Close();
				
				if( bytes_read != bytes.Length )
					return false;
				
				// Decrypt if need be
				string json_read = Encoding.UTF8.GetString( bytes );
				// The file holds the encrypted string itself, so decryption runs on the UTF-8 text
				// before JSON decoding.
				if( m_encrypted )
					json_read = Crypto.gc_rc4_decrypt( m_key, json_read );

				// A top-level JSON value that is not an object makes the cast below throw, which
				// the catch turns into false.
				GCLogging.log_debug( "Read JSON:" + json_read );
				
				// Decode JSON into the hash
				m_settings = (System.Collections.Hashtable)MiniJSON.jsonDecode( json_read );
				if( m_settings == null )
				{
					GCLogging.log_error( "Failed to decode json data into objects." );
					m_settings = new System.Collections.Hashtable();
					return false;
				}
				
				return true;
			}
			catch( Exception e )
			{
				GCLogging.log_error( "Exception returned:" + e.ToString() );
				return false;
			}
		}

		protected bool write_settings()
		{
			// Convert to JSON
			string json_to_file = MiniJSON.jsonEncode( m_settings );
			GCLogging.log_trace( "JSON:" + json_to_file );

			// An empty encoding counts as failure, so the file is not replaced with nothing.
			if( String.IsNullOrEmpty( json_to_file ) )
			{
				GCLogging.log_error( "failed to encode data to json." );
				return false;
			}

			// encrypt if need be
			if( m_encrypted )
				json_to_file = Crypto.gc_rc4_encrypt( m_key, json_to_file );
			
			// FileMode.Create creates the file or truncates an existing one before writing.
			try
			{
				// Start writing
				FileStream filestream = System.IO.File.Open( m_file_path, FileMode.Create );
				if( filestream == null )
					return false;

				byte[] bytes = Encoding.UTF8.GetBytes( json_to_file );
				GCLogging.log_trace( "bytes:" + Encoding.UTF8.GetString( bytes ) );
				filestream.Write( bytes, 0, bytes.Length );
				filestream.Close();
				// Cleared only after a full write, so a failed save leaves the changes marked
				// unsaved.
				m_dirty = false;
				return true;
			}
			catch( Exception e )
			{
				GCLogging.log_error( "Exception returned:" + e.ToString() );
				return false;
			}
		}

		// Public
		public System.Collections.Hashtable Settings
		{
			get
			{
				return m_settings;
			}
			
			set
			{
				// Assigning null installs an empty table, and assignment does not mark the object
				// dirty, so save_file alone won't write a replaced table.
				if( value == null )
				{
					m_settings = new System.Collections.Hashtable();
					return;
				}
				
				m_settings = value;
			}
		}
		
		public bool create_file( string file_path )
		{
			return create_file( file_path, false, null );
		}
		
		public bool create_file( string file_path, bool encrypted, string key )
		{
			// Refuses an existing path, so create_file never overwrites; save_file_as with
			// overwrite does that.
			if( System.IO.File.Exists( file_path ) ) // can't create one that exists
			{
				GCLogging.log_error( "File exists already during creation. Path:" + file_path );
				return false;
			}

			// Held settings are discarded whether dirty or not; dirty ones only add a warning.
			if( m_settings.Count != GCConstants.ZERO )
			{
				if( m_dirty )
					GCLogging.log_warning( "Unsaved settings for " + file_path + " were destroyed" );
				
				m_settings = new System.Collections.Hashtable();
				m_dirty = false;
			}
			
			m_file_path = file_path;
			m_encrypted = encrypted;
			m_key		= key;
			
			// Create empty json file
			try
			{
				System.IO.FileStream file_stream = System.IO.File.Create( m_file_path );
				file_stream.Close();
			}
			catch( Exception e )
			{
				GCLogging.log_error( "Failed to create GCJsonFile, Exception thrown:" + e.ToString() );
				return false;
			}
			
			// Writes the now-empty table so the new file holds encoded, and if requested
			// encrypted, data rather than zero bytes.
			return write_settings();
		}
		
		public bool load_file( string file_path )
		{
			return load_file( file_path, false, null );
		}
		
		public bool load_file( string file_path, bool encrypted, string key )
		{
			if( !System.IO.File.Exists( file_path ) ) // can't load one that doesn't exist
			{
				GCLogging.log_error( "File does not exist during load_file. Path:" + file_path );
				return false;
			}
			
			// must not be a directory
			if( System.IO.Directory.Exists( file_path ) )
			{
				GCLogging.log_error( "Specified settings file '" + file_path + "' is a directory and not a file." );
				return false;
			}
			
			// drop what we already have
			if( m_settings.Count != GCConstants.ZERO )
			{
				if( m_dirty )
					GCLogging.log_warning( "Unsaved settings for " + file_path + " were destroyed" );
				
				m_settings = new System.Collections.Hashtable();
				m_dirty = false;
			}
			
			m_file_path = file_path;
			m_encrypted = encrypted;
			m_key = key;
			// Returns read_settings' result; on failure the path, key and encryption flag still
			// point at the new file.
			return read_settings();
		}
		
		public bool save_file_as( string file_path, bool overwrite = false )
		{
			return save_file_as( file_path, false, null, overwrite );
		}
		
		public bool save_file_as( string file_path, bool encrypted, string key, bool overwrite = false )
		{
			// prep of save
			if( System.IO.File.Exists( file_path ) && overwrite == false )
			{
				GCLogging.log_error( "File exists already during save_file_as with overwrite false. Path:" + file_path );
				return false;
			}
			
			if( System.IO.Directory.Exists( file_path ) )
			{
				GCLogging.log_error( "Specified settings file '" + file_path + "' is a directory and not a file." );
				return false;
			}
			
			// End prep of save, now save
			m_file_path = file_path;
			m_encrypted = encrypted;
			m_key		= key;
			// Marking dirty forces save_file to write even when nothing changed since the last
			// save.
			m_dirty		= true;
			// Example: save_file_as(p, true, null) writes plain JSON, because a null key turns
			// encryption off.
			if( m_key == null ) // Set encryption off
				m_encrypted = false;
			
			return save_file();
		}
		
		public bool save_file()
		{
			if( m_dirty == false )
				return true;
			
			return write_settings();
		}
		
		public void set_setting( string key, object the_value )
		{
			if( m_settings == null )
				m_settings = new System.Collections.Hashtable();
			
			// Marked dirty even when the same value is stored again.
			m_dirty = true;
			if( m_settings.ContainsKey( key ) )
				m_settings[key] = the_value;
			else
				m_settings.Add( key, the_value );
		}
		
		public object get_setting( string key, object default_value )
		{
			if( m_settings == null )
				return default_value;
			
			if( m_settings.ContainsKey( key ) )
				return m_settings[key];
			
			return default_value;
		}
		
		public void clear_setting( string key )
		{
			if( m_settings == null )
				return;
			
			if( m_settings.ContainsKey( key ) )
			{
				m_settings.Remove( key );
				// Only an actual removal marks the table dirty.
				m_dirty = true;
			}
		}
		
		public System.Collections.ICollection get_keys()
		{
			if( m_settings == null )
				return null;
			
			// Returns the table's live key collection, not a copy.
			return m_settings.Keys;
		}

		#endregion
	}
}
