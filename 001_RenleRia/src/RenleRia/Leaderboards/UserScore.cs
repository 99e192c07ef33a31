// One user's score on a board; a struct, since callers fill array elements in place.
namespace RenleRia.Leaderboards
{
	public struct UserScore
	{
		public string user_id;
		public string user_type;
		public int score;			// -1 = no data
		public long lifetime_score;
		public int[] daily_scores;
	}
}
