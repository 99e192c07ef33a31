/*
 * Keeps one player's score boards, indexed by board type, and turns them into nested Hashtables
 * for the leaderboard file and back. The player is identified by an id plus a type, joined as
 * "id:type"; the owner uses that string both as its lookup key and as the key in storage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace RenleRia.Leaderboards.Internal
{
	internal class User 
	{
		private string m_user_id = string.Empty;
		private string m_user_type = "0";	// default value
		Dictionary<int,Board> m_boards = new Dictionary<int,Board>();
		private object m_boards_lock = new object();
		
		private const string BOARDS_KEY = "boards";
		private const string USER_KEY = "user";
		
		public User ()
		{
		}
		
		#region properties
		/// <summary>
		/// This is true as soon as any board reports a pending score. A user with no boards returns
		/// false.
		/// </summary>
		public bool HasScoreToPost
		{
			get
			{
				foreach(KeyValuePair<int,Board> b in m_boards)
				{
					if (b.Value.HasScoreToPost)
						return true;
				}
				return false;
			}
		}
		public string UserId 
		{
			get {
				return m_user_id;
			}
			set {
				m_user_id = value;
			}
		}
		public string UserType 
		{
			get {
				return m_user_type;
			}
			set {
				m_user_type = value;
			}
		}
		/// <summary>
		/// The getter builds the "id:type" key. The setter splits it back into its parts, so
		/// "123:fb" gives id "123" and type "fb". A value with no colon, or with two or more colons
		/// (for example "a:b:c"), is ignored and the current id and type stay as they are.
		/// </summary>
		public string UserHashKey
		{
			get {
				return m_user_id + ":" +  m_user_type;
			}
			set {
				if (value.IndexOf(":") == -1)
					return;
				string [] pieces = value.Split(':');
				if (pieces.Length != 2)
					return;
				m_user_id = pieces[0];
				m_user_type = pieces[1];
			}
		}
		#endregion
		#region public functions
		public Board get_board(int board_type)
		{
			if (m_boards.ContainsKey(board_type))
				return m_boards[board_type];
			Board b = new Board(board_type);
			m_boards.Add(board_type, b);
			return b;
		}
		
		/// <summary>
		/// This adds one entry to dict, keyed by UserHashKey, of the form { "boards": { "&lt;board
		/// type as string&gt;": save_board() } }. load_user reads the same shape.
		/// </summary>
		public void save_user(Hashtable dict)
		{
			Hashtable obj = new Hashtable();
			Hashtable boards = new Hashtable();
			lock(m_boards_lock)
			{
				foreach(KeyValuePair<int, Board> kvp in m_boards)
				{
					boards.Add(kvp.Key.ToString(), kvp.Value.save_board());	
				}
			}
			obj.Add(BOARDS_KEY, boards);
			
			dict.Add(UserHashKey, obj);
		}
		
		/// <summary>
		/// Board keys are parsed back from strings. Keys that are not numbers are skipped, and
		/// boards whose load_board returns false are dropped.
		/// </summary>
		public void load_user(string user_id, Hashtable data)
		{
			// first set the id type
			UserHashKey = user_id;
			if (data.ContainsKey(BOARDS_KEY))
			{
				Hashtable boards = data[BOARDS_KEY] as Hashtable;
				if (boards != null)
				{
					foreach(DictionaryEntry kvp in boards)
					{
						Board b = null;
						try
						{
							b = new Board(Int32.Parse(kvp.Key.ToString()));
						}catch(Exception)
						{
							continue; // skip
						}
						if ( b.load_board(kvp.Value as Hashtable) )
							m_boards.Add(b.BoardType, b);
					}
				}
			}
		}
		/// <summary>
		/// Each board appends its own entries to the shared scores list, tagged with this user's id
		/// and type.
		/// </summary>
		public void build_server_scores(ArrayList scores)
		{
			lock(m_boards_lock)
			{
				foreach(KeyValuePair<int, Board> b in m_boards)
				{
					b.Value.send_score_list(m_user_id, m_user_type, scores);
				}
			}
		}
		#endregion
		
	}
}
