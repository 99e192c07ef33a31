/*
 * Turns a leaderboard request into a server call body and unwraps the server's reply. A caller
 * sets Action, plus Users for a put or UsersScore and BoardType for a get. prep_action then checks
 * those inputs, appends the game route to the server URL and adds one nested table under "score"
 * to the body. On a reply, sub_callback_success accepts only a table holding another table under
 * "score" and hands that inner table to the base class, routing any other shape to the failure
 * path.
 */
using System;
using System.Collections;
using RenleRia.Leaderboards.Internal;
using RenleRia.Net;

namespace RenleRia.Leaderboards.Internal
{
    /// <summary>
    /// This class handles the low-level score requests to the server.
    /// It creates the request's body for putting or getting scores.
    /// </summary>
    internal class LeaderAction : ApiActions.Internal.GCBaseApiRequestAction
    {
        public enum ScoreAction
        {
            None,
            PutScore,
            GetScore
        }

        /// <summary>
        /// Codes passed to the missing-argument listeners, one for each check in prep_action, so
        /// listeners can tell which input was absent.
        /// </summary>
        public const int MISSING_ACTION = 1;
        public const int MISSING_USER = 2;
        public const int MISSING_SCORES = 3;

        protected const string USER_ID_KEY = "fb_id";
        protected const string USER_TYPE_KEY = "user_type";
        protected const string ACTION_KEY = "action";
        protected const string SCORES_KEY = "scores";
        protected const string ROUTE_PATH = "/game";
        protected const string ACTION_PUT_SCORE = "putScore";
        protected const string ACTION_GET_SCORE = "getScore";
        protected const string ACTION_NONE = "none";
        protected const string SCORE_KEY = "score";
        protected const string SUCCESS_KEY = "success";
        protected const string BOARD_TYPE_KEY = "type";
        protected const string TIMESTAMP_KEY = "timestamp";
        protected User[] m_users;
        protected UserScore[] m_scores;
        protected ScoreAction m_action;
        protected int m_board_type;

        public LeaderAction ()
        {
        }

        public User[] Users
        {
            get { return m_users; }
            set { m_users = value; }
        }

        public UserScore[] UsersScore
        {
            get { return m_scores; }
            set { m_scores = value; }
        }

        public ScoreAction Action
        {
            get { return m_action; }
            set { m_action = value; }
        }

        public int BoardType
        {
            get { return m_board_type; }
            set { m_board_type = value; }
        }

        /// <summary>
        /// Any action other than put or get, including None, maps to "none", which keeps the trace
        /// message readable even before validation rejects the action.
        /// </summary>
        protected string get_action_string ()
        {
            switch (m_action)
            {
                case ScoreAction.PutScore:
                    return ACTION_PUT_SCORE;
                case ScoreAction.GetScore:
                    return ACTION_GET_SCORE;
                default:
                    return ACTION_NONE;
            }
        }

        protected override void prep_action ()
        {
            Utility.GCLogging.log_trace ("Started " + get_action_string () + " for LeaderAction");
            // The checks run in this order and stop at the first failure, so a None action reports
            // 1 even when users and scores are also missing; each early return leaves the URL and
            // body untouched.
            if (m_action == ScoreAction.None)
            {
                notify_missing_argument_listeners (MISSING_ACTION);
                return;
            }
            if (m_users == null && m_action == ScoreAction.PutScore)
            {
                notify_missing_argument_listeners (MISSING_USER);
                return;
            }
            if (m_action == ScoreAction.GetScore && m_scores == null)
            {
                notify_missing_argument_listeners (MISSING_SCORES);
                return;
            }
            m_server_url += ROUTE_PATH;

            Hashtable score = new Hashtable ();
            score.Add (ACTION_KEY, get_action_string ());
            // The user fields come from Leaderboards.Instance, whichever users are listed in the
            // scores array.
            score.Add (TIMESTAMP_KEY, Utility.DateTimeUtils.get_epoch_utc_timestamp ());
            score.Add (USER_ID_KEY, Leaderboards.Instance.ActiveUserId);
            score.Add (USER_TYPE_KEY, Leaderboards.Instance.ActiveUserType);
            switch (m_action)
            {
                case ScoreAction.PutScore:
                    score.Add (SCORES_KEY, build_user_put_scores ());
                    break;
                case ScoreAction.GetScore:
                    score.Add (SCORES_KEY, build_user_get_scores ());
                    // A get also records the board type at top level, and each entry built by
                    // build_user_get_scores carries the same value.
                    score.Add (BOARD_TYPE_KEY, m_board_type);
                    break;
            }

            m_body.Add (SCORE_KEY, score);
        }

        protected override void sub_callback_failure (object error, GCHttpCall response)
        {
            base.sub_callback_failure (error, response);
        }

        protected override void sub_callback_success (object data, GCHttpCall response)
        {
            Utility.GCLogging.log_trace ("Entered LeaderAction sub_call_back_success");
            Hashtable root = data as Hashtable;
            if (root == null)
            {
                Utility.GCLogging.log_error ("Data object is not a hashtable");
                // Passing null as the error marks a reply whose shape was wrong, not an error the
                // server reported.
                base.sub_callback_failure (null, response);
                return;
            }

            if (!root.ContainsKey (SCORE_KEY))
            {
                Utility.GCLogging.log_error ("Score key missing.");
                base.sub_callback_failure (null, response);
                return;
            }

            // The outer table is replaced by its "score" entry, so the base class only ever sees
            // the inner table.
            root = root [SCORE_KEY] as Hashtable;
            if (root == null)
            {
                Utility.GCLogging.log_error ("Score was not a hashtable.");
                base.sub_callback_failure (null, response);
                return;
            }
            base.sub_callback_success (root, response);
        }

        protected ArrayList build_user_put_scores ()
        {
            ArrayList scores = new ArrayList ();
            // A null or empty user array yields an empty list rather than null, so a put body
            // always carries a scores array.
            if (m_users == null || m_users.Length == 0)
            {
                return scores;
            }

            for (int i = 0; i < m_users.Length; ++i)
            {
                if (m_users [i] == null)
                {
                    continue;
                }
                // Each user appends its own entries to the shared list, so two users with three
                // pending scores between them give three entries.
                m_users [i].build_server_scores (scores);
            }

            return scores;
        }

        protected ArrayList build_user_get_scores ()
        {
            ArrayList scores = new ArrayList ();
            // There is no null check here because prep_action returns before building the body
            // when a get has no score array.
            for (int i = 0; i < m_scores.Length; ++i)
            {
                Hashtable score = new Hashtable ();
                score.Add (USER_ID_KEY, m_scores [i].user_id);
                score.Add (USER_TYPE_KEY, m_scores [i].user_type);
                score.Add (BOARD_TYPE_KEY, m_board_type);
                scores.Add (score);
            }

            return scores;
        }
    }
}
