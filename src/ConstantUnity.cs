/*
 * Shared enums for messages, menus, picture sizes, game and challenge types, invitations, inbox
 * content, tabs, HTTP verbs and team status.
 */
using UnityEngine;

public enum MessageAction
{
	readMessage,
	deleteMessage
}
public enum TypeofMessage
{
	OkCancel,
	Ok,
	Close,
}
public enum MenuState
{
	MainMenu,
	PlayTeam,
	/// <summary>
	/// Set to 3 explicitly, so no member has the value 2.
	/// </summary>
	Leaderboard = 3
}
public enum PlayTeamSubMenu
{
	CreateTeamPage,
	MyTeamPage,
	HowToWinPage
}
public enum PicType
{
	square,
	small,
	normal,
	large
}
public enum GameType
{
	team,
	challenge
}

public enum InviteAction 
{ 
	declineJoin, //invite decline
	updateJoin //invite accept
}

public enum InboxMessageType
{
	invite,
	accept,
	play,
	notification
}

public enum MessageContent
{
	invite,
	accept,
	decline,
	play
}

public enum TabType
{
	FacebookFriends,
	RandomPlayers
}

public enum HTTPMethod
{
	GET,
	POST,
	DELETE
}

public enum ChallengeType
{
	invite,
	random
}

public enum TeamStatus
{
	pending,
	play ,
	played
}
