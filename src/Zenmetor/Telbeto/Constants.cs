/*
 * Declares enums naming service kinds and four test users.
 */
namespace zenmetor.Telbeto
{
public enum ServiceType
{
	/// <summary>
	/// Values count from zero, so reordering members changes their numbers.
	/// </summary>
	BUS_SERVER,
	EDGE_SERVER,
	CHAT_SERVICE,
	MAIL_SERVICE,
	GROUP_SERVICE,
	PLAYER_SERVICE,
	PLAYER_SERVICE_RDBMS,
	LEADERBOARD_SERVICE,
	METRICS_SERVICE,
	STORE_SERVICE,		
	UNKNOWN,
}

public enum TestUser
{
	TESTUSER_1,
	TESTUSER_2,
	TESTUSER_3,
	TESTUSER_4
}
}
