using System;
using System.Collections;
using System.Collections.Generic;

namespace RenleRia.Leaderboards.Internal
{
    /// <summary>
    /// Holds the scores of one board type that are waiting to be posted, together with the board's aggregate and
    /// lifetime totals.
    /// </summary>
    public class Board
    {
        private const string SCORE_KEY = "score";
        private const string SCORE_ID_KEY = "score_id";
        private const string USER_ID_KEY = "fb_id";
        private const string USER_TYPE_KEY = "user_type";
        private const string BOARD_TYPE_KEY = "type";
        private const int INVALID_SCORE = -1;
        private const string LIFETIME_SCORE_KEY = "lifetime";
        private const string AGGREGATE_SCORE_KEY = "aggregate";
        private const string NEXT_SCORE_ID_KEY = "next_score_id";
        private const string SCORES_KEY = "scores";
        private const string SCORE_TIMESTAMP_KEY = "score_ts";

        private long m_lifetime_score = 0;    // The lifetime score includes all scores, even the one that have been removed from the board
        private int m_aggregate_score = 0;
        private int m_next_score_id = 0;
        private double m_last_score_update = 0;

        private Dictionary<int, score_object> m_scores = new Dictionary<int, score_object> ();
        private System.Object m_scores_lock = new System.Object ();
        private int m_board_type = 1;
        private List<int> m_daily_scores = new List<int> ();

        public Board (int board_type)
        {
            m_board_type = board_type;
        }

        public long LifetimeScore
        {
            get { return m_lifetime_score; }
        }

        public int ScoreAggregate
        {
            get { return m_aggregate_score; }
        }

        public int BoardType
        {
            get { return m_board_type; }
        }

        public double LastUpdate
        {
            get { return m_last_score_update; }
            set { m_last_score_update = value; }
        }

        public List<int> DailyScores
        {
            get { return m_daily_scores; }
        }

        public bool HasScoreToPost
        {
            get { return m_scores.Count != 0; }
        }

        /// <summary>
        /// Adds the score to the board.
        /// </summary>
        /// <returns>The ID of the score.</returns>
        /// <param name="in_score">The score to add.</param>
        public int add_score (int in_score)
        {
            if (in_score < 0)
            {
                // Negative scores are rejected with -1 before any ID is used, so the ID sequence
                // stays unbroken.
                return INVALID_SCORE;
            }
            double timestamp = Utility.DateTimeUtils.get_epoch_utc_timestamp_double ();
            score_object new_score = new score_object ();
            new_score.score = in_score;
            // IDs count up from the current next ID, so a board holding IDs 0 and 1 gives the next
            // score ID 2. The ID also keys the pending dictionary, and the counter is read and
            // bumped inside the lock.
            new_score.score_ts = timestamp;
            lock (m_scores_lock)
            {
                new_score.score_id = m_next_score_id++;
                m_scores.Add (new_score.score_id, new_score);
                // The aggregate grows by every accepted score but never shrinks when a score is
                // removed. Adding 5 then 7 gives 12, and it stays 12 after both are posted and
                // removed.
                m_aggregate_score += in_score;
            }
            return new_score.score_id;
        }

        /// <summary>
        /// Remove the specified score from the board
        /// </summary>
        /// <param name="score_id">Score identifier.</param>
        public void remove_score (int score_id)
        {
            lock (m_scores_lock)
            {
                m_scores.Remove (score_id);
                if (m_scores.Count == 0)
                {
                    // The ID counter only restarts once the board is empty, so a new ID can never
                    // collide with a score that is still pending.
                    m_next_score_id = 0;
                }
            }
        }

        /// <summary>
        /// Builds a hashtable of the board state in order to save to disk
        /// </summary>
        /// <returns>The hash table representing the current state of the board..</returns>
        public Hashtable save_board ()
        {
            Hashtable root = new Hashtable ();
            Hashtable score_array = new Hashtable ();
            int score_count = 0;
            lock (m_scores_lock)
            {
                foreach (KeyValuePair<int, score_object> pair in m_scores)
                {
                    Hashtable score_obj = new Hashtable ();
                    score_obj.Add (SCORE_KEY, pair.Value.score);
                    score_obj.Add (SCORE_ID_KEY, pair.Value.score_id);
                    score_obj.Add (SCORE_TIMESTAMP_KEY, pair.Value.score_ts);
                    // Scores are stored under running integer keys 0, 1, 2 rather than under their
                    // IDs. The real ID travels inside each entry, and loading reads it from there.
                    score_array.Add (score_count++, score_obj);
                }
            }

            //add the root members
            root.Add (BOARD_TYPE_KEY, m_board_type);
            root.Add (AGGREGATE_SCORE_KEY, m_aggregate_score);
            root.Add (LIFETIME_SCORE_KEY, m_lifetime_score);
            root.Add (NEXT_SCORE_ID_KEY, m_next_score_id);
            root.Add (SCORES_KEY, score_array);

            return root;
        }

        /// <summary>
        /// Parses a hashtable and loads the scores and state into itself, replacing any values that exist.
        /// </summary>
        /// <returns><c>true</c>, if board was loaded, <c>false</c> otherwise.</returns>
        /// <param name="board">Board.</param>
        public bool load_board (Hashtable board)
        {
            if (board == null ||
                !board.ContainsKey (BOARD_TYPE_KEY) ||
                !board.ContainsKey (AGGREGATE_SCORE_KEY) ||
                !board.ContainsKey (LIFETIME_SCORE_KEY) ||
                !board.ContainsKey (NEXT_SCORE_ID_KEY))
            {
                return false;
            }
            try
            {
                // Values go through ToString and Parse, so numbers that come back from disk as
                // another numeric type still load. A failure part way through leaves the fields
                // already assigned in place and returns false.
                m_lifetime_score = long.Parse (board [LIFETIME_SCORE_KEY].ToString ());
                m_board_type = int.Parse (board [BOARD_TYPE_KEY].ToString ());
                m_aggregate_score = int.Parse (board [AGGREGATE_SCORE_KEY].ToString ());
                m_next_score_id = int.Parse (board [NEXT_SCORE_ID_KEY].ToString ());
            }
            catch (Exception)
            {
                Utility.GCLogging.log_debug ("Number parsing failed", null);
                return false;
            }

            // A missing scores entry is still a successful load with no pending scores. Scores
            // loaded this way replace whatever the board already holds.
            lock (m_scores_lock)
            {
                m_scores.Clear ();
            }
            if (board.ContainsKey (SCORES_KEY))
            {
                Hashtable scores = board [SCORES_KEY] as Hashtable;
                // get the scores from the hash table
                foreach (DictionaryEntry pair in scores)
                {
                    Hashtable score_obj = pair.Value as Hashtable;
                    if (score_obj == null)
                    {
                        // Malformed or partial entries are skipped one by one, so a single bad
                        // score does not fail the whole load.
                        continue;
                    }
                    if (!score_obj.ContainsKey (SCORE_KEY) ||
                        !score_obj.ContainsKey (SCORE_ID_KEY) ||
                        !score_obj.ContainsKey (SCORE_TIMESTAMP_KEY))
                    {
                        continue;
                    }

                    score_object score;
                    try
                    {
                        score = new score_object ();
                        score.score = int.Parse (score_obj [SCORE_KEY].ToString ());
                        score.score_id = int.Parse (score_obj [SCORE_ID_KEY].ToString ());
                        score.score_ts = double.Parse (score_obj [SCORE_TIMESTAMP_KEY].ToString ());
                    }
                    catch (Exception)
                    {
                        Utility.GCLogging.log_debug ("score Parsing failed.", null);
                        continue;
                    }
                    // A later saved entry carrying the same ID replaces the earlier one.
                    lock (m_scores_lock)
                    {
                        m_scores [score.score_id] = score;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Appends the board's pending scores to the given list
        /// </summary>
        /// <param name="user_id">User identifier.</param>
        /// <param name="scores">Scores.</param>
        public void send_score_list (string user_id, string user_type, ArrayList scores)
        {
            lock (m_scores_lock)
            {
                foreach (KeyValuePair<int, score_object> pair in m_scores)
                {
                    Hashtable score_obj = new Hashtable ();
                    score_obj.Add (USER_ID_KEY, user_id);
                    score_obj.Add (USER_TYPE_KEY, user_type);
                    score_obj.Add (BOARD_TYPE_KEY, m_board_type);

                    score_obj.Add (SCORE_KEY, pair.Value.score);
                    score_obj.Add (SCORE_ID_KEY, pair.Value.score_id);
                    score_obj.Add (SCORE_TIMESTAMP_KEY, pair.Value.score_ts);

                    scores.Add (score_obj);
                }
            }
        }

        /// <summary>
        /// When add_scores is true, pending scores are added on top of the given base. For example,
        /// a base of 100 with pending scores 5 and 7 gives 112. A negative base is rejected and
        /// leaves the aggregate unchanged.
        /// </summary>
        public bool set_aggregate_score (int in_score, bool add_scores = true)
        {
            if (in_score < 0)
            {
                return false;
            }
            m_aggregate_score = in_score;
            if (add_scores)
            {
                lock (m_scores_lock)
                {
                    foreach (KeyValuePair<int,score_object> pair in m_scores)
                    {
                        m_aggregate_score += pair.Value.score;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Same rule as the aggregate, but the lifetime total is a long so it can grow past int
        /// range.
        /// </summary>
        public bool set_lifetime_score (long in_score, bool add_scores = true)
        {
            if (in_score < 0)
            {
                return false;
            }
            m_lifetime_score = in_score;
            if (add_scores)
            {
                lock (m_scores_lock)
                {
                    foreach (KeyValuePair<int,score_object> pair in m_scores)
                    {
                        m_lifetime_score += pair.Value.score;
                    }
                }
            }
            return true;
        }

        struct score_object
        {
            public int score;
            public int score_id;
            public double score_ts;
        }
    }
}
