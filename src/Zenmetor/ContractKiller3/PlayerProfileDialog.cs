/*
 * Shows a modal profile of another player or a bot: name, level, VP, clan, weapons, base, drone,
 * traps and perks, plus clan actions and a challenge button. The factories load the prefab and
 * seed fields from their source: a clan member, a join request, plain player info, or one of two
 * bot refs. Each factory switches the stats area to a waiting state. For real players a server
 * stats request then overwrites the fields and calls InitStats, which redraws buttons, labels and
 * panels and ends in FinishGettingStats. Clan actions turn off the netflow auto resolver and show
 * a wait modal around their server requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;
using Services;
using zenmetor.Telbeto;
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Implements MessageClanChanged.ISubscriber, so OnClanChanged also runs for the clan-changed
	/// messages this dialog sends after its own actions.
	/// </summary>
	public class PlayerProfileDialog : ModalDialogContent, MessageClanChanged.ISubscriber
	{
		/// <summary>
		/// Passed to ModalDialog.CreateFrom by every factory; each factory casts the result with
		/// `as`, so the prefab root must carry this component.
		/// </summary>
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/PlayerProfileDialog";

		/// <summary>
		/// UpdateButtonsVisibillity null-checks each of these button roots before toggling it, so
		/// the prefab may omit any of them.
		/// </summary>
		public GameObject PromoteButton;
		public GameObject DemoteButton;
		public GameObject KickButton;
		public GameObject InviteButton;
		public GameObject AcceptButton;
		public GameObject DeclineButton;
		public GameObject ChallengeButton;

		public GameObject PlayerStatsPanel;
		public LabelLocalization PlayerName;
		public LabelLocalization PlayerLevelValue;
		public LabelLocalization PlayerVPValue;
		public GameObject ClanStatsPanel;
		public LabelLocalization ClanName;

		public WeaponsPanel WeaponsPanel;

		public GameObject NoDrone;
		public GameObject HaveDrone;
		public GameObject DroneInfoNotAvailable;
		public LabelLocalization DronePowerLabel;

		public GameObject BaseInfoNotAvailable;
		public GameObject BaseInfo;
		public Transform BaseIconOffset;
		public LabelLocalization BaseNameLabel;
		public ItemStarsPlate BaseStarsPlate;
		public LabelLocalization BasePowerLabel;

		public GameObject UserGameStatsGO;
		public GameObject WaitingUserGameStatsGO;
		public GameObject RetryGetPlayerAttributesGroup;
		public GameObject InfoNotAvailableGO;
		public GameObject InfoPlayerBanned;
		public GameObject ChallengeCountsObject;
		public LabelLocalization ChallengesCountLeft;
		public LabelLocalization ChallengesCountMax;
		public LabelLocalization ChallengesTimer;

		public StoreItemIcon profileIcon;
		public GameObject loadingProfileGO;

		public TrapsShortPageGrid trapsGrid;
		public PerksShortPageGrid perksGrid;

		/// <summary>
		/// Set only by CreateWalledGardenBotProfile. While non-null, the name and level come from
		/// this ref and every action button stays hidden.
		/// </summary>
		private PVPWalledGardenBotRef _wgBotRef;
		/// <summary>
		/// Set only by CreateStaticBotProfile, which also sets _infoUnavailable.
		/// </summary>
		private StaticBotRef _botRef;
		private string _clanName = string.Empty;

		/// <summary>
		/// Non-null only in dialogs built from a join request; it enables Accept and Decline and
		/// hides Invite.
		/// </summary>
		private ClanJoinRequest _clanJoinRequest;
		private int _clanLevel;
		/// <summary>
		/// Given by the member factory, or filled in by InitStats when the viewed player belongs to
		/// the viewer's clan; promote, demote and kick need it.
		/// </summary>
		private ClanMemberState _clanMemberState;

		private PlayerInfo _playerInfo;
		private int _level;
		private long _exp;
		private long _vp;
		/// <summary>
		/// Written in OnCompleteGetUserFullInfo from the base descriptor tier and passed to
		/// TryStartChallenge; it stays 0 until profile data arrives.
		/// </summary>
		private float _baseTier;
		/// <summary>
		/// When true, labels show "***" and the weapon, base and drone panels show their
		/// not-available state.
		/// </summary>
		private bool _infoUnavailable;
		private bool _banned;
		/// <summary>
		/// Init resets this to empty, and every factory calls Init, so SetupRevengeMailId only
		/// takes effect when called after the factory returns.
		/// </summary>
		private string _mailId = string.Empty;

		private Action<ClanJoinRequest> _onRemoveRequestAction;
		private IUserProfileData _profileData;
		/// <summary>
		/// Non-null only while the viewer has no challenges left; Update then ticks the countdown
		/// label with it.
		/// </summary>
		private DoRarely _timerDoRarely;
		/// <summary>
		/// Only the member factory sets this; it is invoked after a successful kick or rank change.
		/// </summary>
		private Action _refreshOutMemberList;

		/// <summary>
		/// Seeds the fields from the member state so labels have values before the stats reply; the
		/// clan level is derived from the clan's exp through FindClanLevelByXp.
		/// </summary>
		public static PlayerProfileDialog Create(ClanMemberState userState, ClanState clanState, Action refresh)
		{
			PlayerProfileDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PlayerProfileDialog;

			dialog._clanName = clanState.name;
			dialog._clanLevel = Env.clan.rules.FindClanLevelByXp(clanState.exp, 1).level;
			dialog._clanMemberState = userState;
			dialog._playerInfo = userState.player_info;
			dialog._level = userState.level;
			dialog._vp = userState.vp;
			dialog._infoUnavailable = false;
			// Shows the waiting indicator and hides the stats block until FinishGettingStats runs.
			dialog.StartGettingStats();

			dialog._refreshOutMemberList = refresh;

			// The reply replaces the seeded clan name, clan level, level and VP with server
			// values, stores the profile data and redraws everything through InitStats.
			Env.clan.GetPlayerStats(userState.player_info.playerId, (clanName, clanLevel, level, vp, profileData) =>
			{
				if (dialog != null)
				{
					dialog._clanName = clanName;
					dialog._clanLevel = clanLevel;
					dialog._level = level;
					dialog._vp = vp;
					dialog._banned = profileData.GetBan();
					dialog._profileData = profileData;
					dialog.InitStats();
				}
			});

			dialog.Init();
			return dialog;
		}

		/// <summary>
		/// The clan name and level start empty and zero; only the stats reply fills them.
		/// </summary>
		public static PlayerProfileDialog Create(ClanJoinRequest clanJoinRequest, Action<ClanJoinRequest> onRemoveRequestAction)
		{
			PlayerProfileDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PlayerProfileDialog;
			dialog._onRemoveRequestAction = onRemoveRequestAction;

			dialog._clanJoinRequest = clanJoinRequest;

			dialog._clanName = string.Empty;
			dialog._clanLevel = 0;
			dialog._playerInfo = clanJoinRequest.playerInfo;
			dialog._level = clanJoinRequest.level;
			dialog._vp = clanJoinRequest.vp;
			dialog._infoUnavailable = false;
			dialog.StartGettingStats();

			Env.clan.GetPlayerStats(clanJoinRequest.playerInfo.playerId, (clanName, clanLevel, level, vp, profileData) =>
			{
				if (dialog != null)
				{
					dialog._clanName = clanName;
					dialog._clanLevel = clanLevel;
					dialog._level = level;
					dialog._vp = vp;
					dialog._banned = profileData.GetBan();
					dialog._profileData = profileData;
					dialog.InitStats();
				}
			});

			dialog.Init();
			return dialog;
		}

		/// <summary>
		/// Only player info is known here, so level, VP and clan name keep their defaults until the
		/// stats reply arrives.
		/// </summary>
		public static PlayerProfileDialog Create(PlayerInfo playerInfo)
		{
			PlayerProfileDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PlayerProfileDialog;

			dialog._playerInfo = playerInfo;
			dialog._infoUnavailable = false;
			dialog.StartGettingStats();

			Env.clan.GetPlayerStats(playerInfo.playerId, (clanName, clanLevel, level, vp, profileData) =>
			{
				if (dialog != null)
				{
					dialog._clanName = clanName;
					dialog._clanLevel = clanLevel;
					dialog._level = level;
					dialog._vp = vp;
					dialog._banned = profileData.GetBan();
					dialog._profileData = profileData;
					dialog.InitStats();
				}
			});

			dialog.Init();
			return dialog;
		}

		/// <summary>
		/// No server request is made; InitStats runs at once. The level shown comes from the ref,
		/// while _level stays 0 and is what ShowWGBotFullInfo passes to the base descriptor.
		/// </summary>
		public static PlayerProfileDialog CreateWalledGardenBotProfile(PVPWalledGardenBotRef botRef)
		{
			PlayerProfileDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PlayerProfileDialog;

			dialog._clanName = string.Empty;
			dialog._vp = botRef.VP;
			dialog._wgBotRef = botRef;
			dialog._infoUnavailable = false;
			dialog.StartGettingStats();
			dialog.InitStats();

			dialog.Init();
			return dialog;
		}

		/// <summary>
		/// Marking info unavailable sends InitStats into ShowFullNotAvailableInfo, and the labels
		/// show "***".
		/// </summary>
		public static PlayerProfileDialog CreateStaticBotProfile(StaticBotRef botRef)
		{
			PlayerProfileDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PlayerProfileDialog;

			dialog._clanName = string.Empty;
			dialog._vp = 0;
			dialog._botRef = botRef;
			dialog._infoUnavailable = true;
			dialog.StartGettingStats();
			dialog.InitStats();

			dialog.Init();
			return dialog;
		}

		/// <summary>
		/// Reads a boolean from the play reference data and returns false when the key is absent.
		/// </summary>
		private static bool NeedGetActualClanStats()
		{
			return Env.play.reference.GetBoolOrDefault("need_receive_actual_player_clan_state", false);
		}

		/// <summary>
		/// While the timer exists, this runs once a second. It shifts server time by
		/// challengeRefreshHoursOffset hours and compares the result with ChallengesDay plus one
		/// day. Example: offset 3, ChallengesDay at midnight, server 20:00 gives a shifted 23:00,
		/// so 1:00 remains. When the boundary has passed or the count is zero, it updates the
		/// challenge day and redraws the buttons, which drops the timer if challenges are available
		/// again.
		/// </summary>
		void Update()
		{
			if (_timerDoRarely != null)
			{
				if (_timerDoRarely.DoEvery(1.0f))
				{
					DateTime utcNow = Env.serverTime.UtcNow + new TimeSpan(Env.play.rules.consts.challengeRefreshHoursOffset, 0, 0);
					DateTime newDay = Env.play.rules.gameState.PlayerData.ChallengesDay.AddDays(1);
					if (utcNow <= newDay && Env.play.rules.gameState.PlayerData.ChallengesTodayCount != 0)
					{
						TimeSpan remainingTime = newDay - utcNow;
						ChallengesTimer.nonLocalizedText = UIUtil.ToStringStyle1(remainingTime);
					}
					else
					{
						Env.play.rules.UpdateChallengesDay(Env.serverTime.UtcNow, Env.serverTime.UtcNow);
						UpdateButtonsVisibillity();
					}
				}
			}
		}

		public override bool IsScaleAnimationEnabled()
		{
			return false;
		}

		/// <summary>
		/// Pairs with DestroyContent, which removes every subscription of this dialog.
		/// </summary>
		public override void Init()
		{
			base.Init();
			_mailId = string.Empty;
			GameMessenger.Get<MessageClanChanged>().Subscribe(this);
		}

		public override void DestroyContent()
		{
			GameMessenger.UnsubscribeFromAll(this);
			base.DestroyContent();
		}

		public void SetupRevengeMailId(string mailId)
		{
			_mailId = mailId;
		}

		/// <summary>
		/// Redraws the buttons only while the viewer is in a clan.
		/// </summary>
		public void OnClanChanged()
		{
			if (Env.clan.rules.IsInClan())
			{
				UpdateButtonsVisibillity();
			}
		}

		/// <summary>
		/// Permission is checked again at click time; if it has been lost, the buttons are redrawn
		/// instead. Member maps to Officer and Officer to ClanLeader. Any other rank leaves newRank
		/// at Member, and the confirmation opens only if newRank compares greater than the current
		/// rank.
		/// </summary>
		public void OnPromote()
		{
			if (_clanMemberState != null && Env.clan.rules.ICanPromoteUser(_clanMemberState))
			{
				ClanMemberState.Rank newRank = ClanMemberState.Rank.Member;
				switch (_clanMemberState.rank) {
					case ClanMemberState.Rank.Member: {
						newRank = ClanMemberState.Rank.Officer;
						break;
					}
					case ClanMemberState.Rank.Officer: {
						newRank = ClanMemberState.Rank.ClanLeader;
						break;
					}
				}
				if (newRank > _clanMemberState.rank)
				{
					// Officers get the wording for promotion to leader; every other rank gets the
					// member wording.
					ClanUIWarningsFlow.NOTIFICATION_TYPES notifyType = ClanUIWarningsFlow.NOTIFICATION_TYPES.YOU_REALY_WANT_PROMOTE_MEMBER_WITH_NICK;
					switch (_clanMemberState.rank) {
						case ClanMemberState.Rank.ClanLeader:
						case ClanMemberState.Rank.Member: {
							notifyType = ClanUIWarningsFlow.NOTIFICATION_TYPES.YOU_REALY_WANT_PROMOTE_MEMBER_WITH_NICK;
							break;
						}
						case ClanMemberState.Rank.Officer: {
							notifyType = ClanUIWarningsFlow.NOTIFICATION_TYPES.YOU_REALY_WANT_PROMOTE_OFFICER_WITH_NICK;
							break;
						}
					}
					ClanUIWarningsFlow.ShowNotificationDialog(notifyType,
						_playerInfo.nickName,
						() => SetNewRank(newRank, true),
						null);
				}
			}
			else
			{
				UpdateButtonsVisibillity();
			}
		}

		/// <summary>
		/// Always demotes to Member, and only after the viewer confirms.
		/// </summary>
		public void OnDemote()
		{
			if (_clanMemberState != null && Env.clan.rules.ICanDemoteUser(_clanMemberState))
			{
				ClanUIWarningsFlow.ShowNotificationDialog(ClanUIWarningsFlow.NOTIFICATION_TYPES.YOU_REALY_WANT_DEMOTE_OFFICER_WITH_NICK,
					_playerInfo.nickName,
					() => SetNewRank(ClanMemberState.Rank.Member, false),
					null);
			}
			else
			{
				UpdateButtonsVisibillity();
			}
		}

		/// <summary>
		/// Before the kick request is sent, the clan war state is checked again at confirm time. A
		/// successful reply broadcasts the clan change, refreshes the caller's member list and
		/// closes the dialog.
		/// </summary>
		public void OnKick()
		{
			if (_clanMemberState != null && Env.clan.rules.ICanKickUser(_clanMemberState))
			{
				Action kickAction = () => {
					if (!Env.clan.warRules.IsWarFinished(Env.serverTime.UtcNow))
					{
						ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CLANWAR_NOT_ENDED);
						DialogWait.HideModal();
						return;
					}
					// The auto resolver is turned off for the request and back on at any reply; the
					// error replies show a warning.
					Env.netflow.DisableAutoResolver();
					Env.clan.KickFromClan(_playerInfo.playerId, (status) =>
					{
						DialogWait.HideModal();
						Env.netflow.EnableAutoResolver();
						switch (status)
						{
							case RemoveFromClanCmdResponse.Status.InvalidAccessLevel: {
								ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_KICK_INVALID_ACCESS_LEVEL);
								break;
							}
							case RemoveFromClanCmdResponse.Status.CannotRemoveLeader: {
								ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.LEADER_CANT_BE_KICKED);
								break;
							}
							case RemoveFromClanCmdResponse.Status.NoClan: {
								ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_HAVE_NO_CLAN_ALREADY);
								break;
							}
							case RemoveFromClanCmdResponse.Status.ClanWarNotEnded: {
								ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CLANWAR_NOT_ENDED);
								break;
							}
							case RemoveFromClanCmdResponse.Status.Success: {
								Env.gameAnalytics.clanAnalytics.MemberKickedOut();
								GameMessenger.Get<MessageClanChanged>().Send();
								_refreshOutMemberList.InvokeEvent();
								Destroy();
								break;
							}
						}
					});
				};

				// The wait modal opens before the confirmation. The cancel callback, the war check
				// or the kick reply hides it.
				DialogWait.ShowModal();
				ClanUIWarningsFlow.ShowNotificationDialog(ClanUIWarningsFlow.NOTIFICATION_TYPES.YOU_REALY_WANT_KICK_PLAYER_WITH_NICK,
					_playerInfo.nickName,
					kickAction,
					() => DialogWait.HideModal());
			}
			else
			{
				UpdateButtonsVisibillity();
			}
		}

		/// <summary>
		/// Checks the clan war and the local member count against ClanMembersCountMax before asking
		/// the server, which can still answer ClanIsFull. Any status not listed falls into default
		/// and is treated as success.
		/// </summary>
		public void OnAcceptRequest()
		{
			if (_clanJoinRequest != null)
			{
				if (!Env.clan.warRules.IsWarFinished(Env.serverTime.UtcNow))
				{
					ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CLANWAR_NOT_ENDED);
					return;
				}
				if (Env.clan.rules.GetClanMembers().Count() < Env.play.rules.consts.ClanMembersCountMax)
				{
					Env.netflow.DisableAutoResolver();
					DialogWait.ShowModal();
					Env.clan.AcceptJoinRequest(_clanJoinRequest, (status, lockTimeByLeaveClan) =>
					{
						DialogWait.HideModal();
						Env.netflow.EnableAutoResolver();
						switch (status)
						{
							case Cmd_acceptClanJoinRequest.Status.AlreadyInClan: {
								ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_ACCEPT_MEMBER_REQUEST_ALREADY_IN_CLAN);
								break;
							}
							case Cmd_acceptClanJoinRequest.Status.ClanIsFull: {
								ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_ACCEPT_MEMBER_REQUEST_CLAN_FILLED);
								break;
							}
							case Cmd_acceptClanJoinRequest.Status.ClanWarNotEnded: {
								ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CLANWAR_NOT_ENDED);
								break;
							}
							case Cmd_acceptClanJoinRequest.Status.LeaveTimeNotExpired: {
								// The warning gets the remaining lock time from
								// GetRestLeaveClanTime.
								ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_PLAYER_JOIN_BY_CLAN_LEAVE_TIME, GetRestLeaveClanTime(lockTimeByLeaveClan));
								break;
							}
							default: {
								// Lets the caller drop the handled request from its list before
								// the dialog closes.
								_onRemoveRequestAction.InvokeEvent(_clanJoinRequest);
								GameMessenger.Get<MessageClanChanged>().Send();
								Destroy();
								break;
							}
						}
					});
				}
				else
				{
					ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_ACCEPT_MEMBER_REQUEST_CLAN_FILLED);
				}
			}
			else
			{
				UpdateButtonsVisibillity();
			}
		}

		/// <summary>
		/// On success, the request is removed through the caller's callback and the dialog closes.
		/// On failure, the dialog stays open with a warning.
		/// </summary>
		public void OnDeclineRequest()
		{
			if (_clanJoinRequest != null)
			{
				Env.netflow.DisableAutoResolver();
				DialogWait.ShowModal();
				Env.clan.DeleteJoinRequest(_clanJoinRequest, () =>
				{
					DialogWait.HideModal();
					Env.gameAnalytics.clanAnalytics.ApplicationDeclined();
					_onRemoveRequestAction.InvokeEvent(_clanJoinRequest);
					Env.netflow.EnableAutoResolver();
					Destroy();
				},
				() =>
				{
					DialogWait.HideModal();
					ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_DECLINE_MEMBER_REQUEST);
					Env.netflow.EnableAutoResolver();
				});
			}
			else
			{
				UpdateButtonsVisibillity();
			}
		}

		/// <summary>
		/// Does nothing without player info, so bot profiles cannot send invites. A successful
		/// invite closes the dialog.
		/// </summary>
		public void OnSendInvite()
		{
			if (_playerInfo == null)
			{
				return;
			}
			if (Env.clan.rules.ICanSendInvite())
			{
				Env.netflow.DisableAutoResolver();
				DialogWait.ShowModal();
				Env.clan.SendInviteByPlayerId(_playerInfo.playerId, () =>
				{
					DialogWait.HideModal();
					Env.gameAnalytics.clanAnalytics.InvitationToClanSent();
					Env.netflow.EnableAutoResolver();
					Destroy();
				},
				(response) =>
				{
					DialogWait.HideModal();
					ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_CANT_SEND_INVITE_TO_THIS_PLAYER);
					Env.netflow.EnableAutoResolver();
				});
			}
			else
			{
				UpdateButtonsVisibillity();
			}
		}

		/// <summary>
		/// Redraws the stats area from the current fields without making a new server request.
		/// </summary>
		public void OnGetAttributes()
		{
			UpdateUserGameStats();
		}

		/// <summary>
		/// Requires profile data and player info, so it does nothing for bots or before the stats
		/// reply. At the daily limit it opens the refill dialog instead.
		/// </summary>
		public void OnChallenge()
		{
			if (_profileData != null && _playerInfo != null)
			{
				if (Env.play.rules.consts.challengePerDay > Env.play.rules.gameState.PlayerData.ChallengesTodayCount)
				{
					Env.play.TryStartChallenge(_profileData, _playerInfo, _level, _vp, _baseTier, _mailId, _clanLevel);
				}
				else
				{
					RefillChallengesDialog.Create();
				}
			}
		}

		public void OnHelpPressed()
		{
			PlayerProfileHelpDialog.Create();
		}

		/// <summary>
		/// Formats the remaining lock as total hours and minutes, with hours not capped at 24.
		/// Example: 26 h 5 min gives "26:05".
		/// </summary>
		private string GetRestLeaveClanTime(DateTime lockTimeByLeaveClan)
		{
			TimeSpan restTime = lockTimeByLeaveClan - Env.serverTime.UtcNow;
			return Strings.GetStringFormat("{0:00}:{1:00}", (int)restTime.TotalHours, restTime.Minutes);
		}

		/// <summary>
		/// Every reply closes the dialog, broadcasts a clan change and turns the resolver back on,
		/// including cannot_be_permission, which shows nothing. Analytics and the member list
		/// refresh happen only on Success.
		/// </summary>
		private void SetNewRank(ClanMemberState.Rank newRank, bool promote)
		{
			Env.netflow.DisableAutoResolver();
			DialogWait.ShowModal();
			Env.clan.SetRankInClan(_playerInfo.playerId, newRank, (status) =>
			{
				DialogWait.HideModal();
				switch (status)
				{
					case Cmd_setRankInClan.Status.Success:
					{
						if (promote)
						{
							Env.gameAnalytics.clanAnalytics.Promoted(newRank);
						}
						else
						{
							Env.gameAnalytics.clanAnalytics.Demoted(newRank);
						}
						_refreshOutMemberList.InvokeEvent();
						break;
					}
					case Cmd_setRankInClan.Status.cannot_be_permission:
					{
						break;
					}
					case Cmd_setRankInClan.Status.Player_not_found:
					{
						ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.PLAYER_ALREADY_NOT_IN_CLAN);
						break;
					}
				}
				GameMessenger.Get<MessageClanChanged>().Send();
				Env.netflow.EnableAutoResolver();
				Destroy();
			});
		}

		/// <summary>
		/// Name and level come from the walled garden bot first, then the static bot, then player
		/// info; a static bot keeps level 0.
		/// </summary>
		private void UpdateUserAttributesUI()
		{
			int level = 0;
			string nickName = string.Empty;
			if (_wgBotRef != null)
			{
				nickName = Env.play.GetPVPWalledGardenBotName(_wgBotRef);
				level = _wgBotRef.level;
			}
			else if (_botRef != null)
			{
				nickName = _botRef.name;
			}
			else if (_playerInfo != null)
			{
				nickName = _playerInfo.nickName;
				level = _level;
			}

			PlayerName.nonLocalizedText = nickName;
			ClanName.nonLocalizedText = !_infoUnavailable ? _clanName : "***";
			PlayerLevelValue.nonLocalizedText = !_infoUnavailable ? level.ToString() : "***";
			PlayerVPValue.nonLocalizedText = !_infoUnavailable ? _vp.ToString("n0") : "***";

			// When info is masked, the label text is "***", which is not empty, so the clan panel
			// stays visible.
			bool clanExists = !string.IsNullOrEmpty(ClanName.nonLocalizedText);
			ClanStatsPanel.SetActive(clanExists);
		}

		private void UpdateButtonsVisibillity()
		{
			bool isWGBot	= (_wgBotRef != null);
			bool isMember	= (_clanMemberState != null);
			bool isRequest	= (_clanJoinRequest != null);

			// Compares with the local player's id, so the Challenge button is hidden on your own
			// profile.
			bool isMe = (_playerInfo != null && _playerInfo.playerId == zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId);

			if (PromoteButton != null)
			{
				PromoteButton.SetActive(!isWGBot &&
					isMember &&
					Env.clan.rules.ICanPromoteUser(_clanMemberState) &&
					!_banned);
			}
			if (DemoteButton != null)
			{
				DemoteButton.SetActive(!isWGBot &&
					isMember &&
					Env.clan.rules.ICanDemoteUser(_clanMemberState) &&
					!_banned);
			}
			if (KickButton != null)
			{
				// Unlike promote and demote, kick is not blocked for banned players.
				KickButton.SetActive(!isWGBot &&
					isMember &&
					Env.clan.rules.ICanKickUser(_clanMemberState));
			}
			if (InviteButton != null)
			{
				InviteButton.SetActive(!isWGBot &&
					!isMember &&
					!isRequest &&
					Env.clan.rules.ICanSendInvite() &&
					!_banned);
			}
			if (AcceptButton != null)
			{
				AcceptButton.SetActive(!isWGBot &&
					isRequest &&
					!_banned);
			}
			if (DeclineButton != null)
			{
				DeclineButton.SetActive(!isWGBot &&
					isRequest &&
					!_banned);
			}
			if (ChallengeButton != null)
			{
				// Remaining challenges are challengePerDay minus today's count. Example: 5 per day
				// with 3 used shows "2" of "5". With 5 used the result is 0, so the timer shows
				// and _timerDoRarely is created for Update.
				int avalibleChallengesCount = Env.play.rules.consts.challengePerDay - Env.play.rules.gameState.PlayerData.ChallengesTodayCount;
				ChallengeButton.SetActive(!isWGBot && _playerInfo != null && !isMe && !TutorialProps.InProgress && !_banned);
				ChallengeCountsObject.SetActive(avalibleChallengesCount > 0);
				ChallengesTimer.gameObject.SetActive(avalibleChallengesCount <= 0);
				if (avalibleChallengesCount <= 0)
				{
					DateTime utcNow = Env.serverTime.UtcNow + new TimeSpan(Env.play.rules.consts.challengeRefreshHoursOffset, 0, 0);
					DateTime newDay = Env.play.rules.gameState.PlayerData.ChallengesDay.AddDays(1);
					TimeSpan remainingTime = newDay - utcNow;
					ChallengesTimer.nonLocalizedText = UIUtil.ToStringStyle1(remainingTime);
					_timerDoRarely = new DoRarely();
				}
				else
				{
					ChallengesCountLeft.nonLocalizedText = avalibleChallengesCount.ToString();
					ChallengesCountMax.nonLocalizedText = Env.play.rules.consts.challengePerDay.ToString();
					_timerDoRarely = null;
				}
			}
		}

		/// <summary>
		/// For dialogs opened from plain player info, a clan name that equals the viewer's own clan
		/// triggers a lookup of the member state by player id. That lookup makes the clan actions
		/// available, and Find leaves the field null if the player is absent.
		/// </summary>
		private void InitStats()
		{
			if (_clanJoinRequest == null && _clanMemberState == null && Env.clan.rules.IsInClan() && String.Equals(_clanName, Env.clan.rules.GetClanName()))
			{
				List<ClanMemberState> clanMembers = Env.clan.rules.GetClanMembers().ToList();
				_clanMemberState = clanMembers.Find(s => s.player_info.playerId == _playerInfo.playerId);
			}
			
			// Updates the challenge day before the buttons are drawn, so the remaining count
			// reflects the current day.
			Env.play.rules.UpdateChallengesDay(Env.serverTime.UtcNow, Env.serverTime.UtcNow);

			UpdateButtonsVisibillity();
			UpdateUserAttributesUI();
			UpdateUserGameStats();
			InfoPlayerBanned.SetActive(_banned);
		}

		/// <summary>
		/// Profile data takes precedence, then the not-available state, then the walled garden bot.
		/// </summary>
		private void UpdateUserGameStats()
		{
			RetryGetPlayerAttributesGroup.SetActive(false);
			if (_profileData != null)
			{
				UserGameStatsGO.SetActive(false);
				WaitingUserGameStatsGO.SetActive(true);
				OnCompleteGetUserFullInfo(_profileData);
			}
			else if(_infoUnavailable)
			{
				ShowFullNotAvailableInfo();
			}
			else if(_wgBotRef != null)
			{
				ShowWGBotFullInfo();
			}
			else
			{
				UserGameStatsGO.SetActive(false);
				WaitingUserGameStatsGO.SetActive(true);
				OnCompleteGetUserFullInfo(_profileData);
			}
		}

		/// <summary>
		/// Fills every panel with its not-available state and uses the default body skin for the
		/// icon.
		/// </summary>
		private void ShowFullNotAvailableInfo()
		{
			InitWeaponPanel(null, null, null, null);
			InitProfileIcon(Env.play.reference.GetString("default_player_body_skin_id"));
			InitBasePanel(null, 0);
			InitDronePanel(null);
			FinishGettingStats();
		}

		/// <summary>
		/// Builds the bot's stats from the "initial" game state. The tutorial assault weapon is
		/// added if missing, and the weapons use reference power values. The base has no upgrades
		/// and takes its power from the bot ref.
		/// </summary>
		private void ShowWGBotFullInfo()
		{
			WaitingUserGameStatsGO.SetActive(false);
			UserGameStatsGO.SetActive(true);

			string assaultId = PlayRulesTutorial.GetAssaultWeaponId(Env.play.rules.reference);
			GameStateRef state = Env.play.reference.Get<GameStateRef>("initial");
			List<string> equippedWeapons = state.GetWeapons().ToList();
			if (!string.IsNullOrEmpty(assaultId) && !equippedWeapons.Contains(assaultId))
			{
				equippedWeapons.Add(assaultId);
			}
			InitWeaponPanel(equippedWeapons,
				w => w.power,
				w => w.evolvePower,
				w => w.evolvePower > 0);

			BaseDescriptor desc = new BaseDescriptor(InternedString.Empty, state.base_unit_set, new List<BaseUpgradeRef>(), _level);
			InitBasePanel(desc, _wgBotRef.power);
			InitDronePanel(null);
			InitProfileIcon(Env.play.reference.GetString("default_player_body_skin_id"));
			FinishGettingStats();

			trapsGrid.Init();
			perksGrid.Init();
		}

		/// <summary>
		/// Weapon values come from the profile per weapon id. The base descriptor built from the
		/// profile's upgrades sets _baseTier for challenges. The perks grid is told whether the
		/// viewed player has a clan.
		/// </summary>
		private void OnCompleteGetUserFullInfo(IUserProfileData profileData)
		{
			if (gameObject == null)
			{
				return;
			}

			_profileData = profileData;
			
			InitWeaponPanel(profileData.GetEquippedWeaponsIds().ToList(),
				w => profileData.GetEquippedWeaponPower(w.id),
				w => profileData.GetEquippedWeaponEvolvePower(w.id),
				w => profileData.IsEquippedWeaponEvolved(w.id));

			UpgradesData ups = profileData.GetBaseUpgrades();
			List<BaseUpgradeRef> basesRef = InventoryUtils.GetUpgradesRef<BaseUpgradeRef>(Env.play.reference, ups);
			BaseDescriptor descriptor = new BaseDescriptor(InternedString.Empty, profileData.GetBaseUnitSetId(), basesRef, _level);
			_baseTier = descriptor.Tier;
			InitBasePanel(descriptor, descriptor.power);

			InitDronePanel(profileData.GetDroneData());
			InitProfileIcon(profileData.GetEquippedBodySkinId());
			FinishGettingStats();

			trapsGrid.Init(profileData);
			perksGrid.Init(profileData, !string.IsNullOrEmpty(_clanName));
		}

		/// <summary>
		/// Looks up the skin in the play reference. Once the icon loads, the loading indicator
		/// hides and the texture found at child 0 of child 0 gets depth 5.
		/// </summary>
		private void InitProfileIcon(string bodyId)
		{
			PlayerBodySkinRef body = Env.play.reference.Get<PlayerBodySkinRef>(bodyId);
			profileIcon.Init(
				body.profileIconPrefab,
				body.profile_pack_id,
				body,
				(go) =>
				{
					loadingProfileGO.SetActive(false);

					Transform iconRoot = profileIcon.transform.GetChild(0);
					if (iconRoot != null)
					{
						Transform iconTexture = iconRoot.GetChild(0);
						if (iconTexture != null)
						{
							UITexture texture = iconTexture.GetComponent<UITexture>();
							if (texture != null)
							{
								texture.depth = 5;
							}
						}
					}
				});
		}

		/// <summary>
		/// When info is unavailable, the list is replaced by an empty one and the powers by
		/// reference values; the evolved predicate is kept as given. The panel reads the list
		/// through a closure.
		/// </summary>
		private void InitWeaponPanel(List<string> equippedWeapons,
			Func<PlayerWeaponRef, long> getWeaponPower,
			Func<PlayerWeaponRef, long> getWeaponEvolvePower,
			Func<PlayerWeaponRef, bool> getIsWeaponEvolved)
		{
			if (_infoUnavailable)
			{
				equippedWeapons = new List<string>();
				getWeaponPower = w => w.power;
				getWeaponEvolvePower = w => w.evolvePower;
			}
			WeaponsPanel.Init(() => equippedWeapons, getWeaponPower, getWeaponEvolvePower, getIsWeaponEvolved);
		}

		/// <summary>
		/// A null descriptor or unavailable info shows the not-available state. The base icon is
		/// cached as a child named "tier" plus UpgradeTier, so "tier3" is reused while the tier
		/// stays 3 and replaced when it changes.
		/// </summary>
		private void InitBasePanel(BaseDescriptor baseDescription, long basePower)
		{
			if (_infoUnavailable || baseDescription == null)
			{
				BaseInfo.SetActive(false);
				BaseInfoNotAvailable.SetActive(true);
				return;
			}

			if (BaseIconOffset != null)
			{
				Transform childBaseTransform = BaseIconOffset.childCount > 0 ? BaseIconOffset.GetChild(0) : null;
				if (childBaseTransform == null || childBaseTransform.name != "tier" + baseDescription.UpgradeTier)
				{
					if (childBaseTransform != null)
					{
						GameObject.Destroy(childBaseTransform.gameObject);
					}
					childBaseTransform = Utils.LoadAndInstantiate(baseDescription.GetBaseIconPath()).transform;
					childBaseTransform.parent = BaseIconOffset;
					childBaseTransform.localPosition = Vector3.zero;
					childBaseTransform.localRotation = Quaternion.identity;
					childBaseTransform.localScale = Vector3.one;

					childBaseTransform.name = "tier" + baseDescription.UpgradeTier;
				}
			}
			BaseNameLabel.nonLocalizedText = baseDescription.GetLocalizedName();
			BasePowerLabel.nonLocalizedText = UIUtil.ToShortString(basePower);
			BaseStarsPlate.SetCount(baseDescription.Tier);

			BaseInfoNotAvailable.SetActive(false);
			BaseInfo.SetActive(true);
		}

		/// <summary>
		/// Shows one of three states: unavailable, no drone for null data or an empty id, or the
		/// drone's power taken from the level its XP reaches.
		/// </summary>
		private void InitDronePanel(SupportDroneData64 droneData)
		{
			if (_infoUnavailable)
			{
				DroneInfoNotAvailable.SetActive(true);
				NoDrone.SetActive(false);
				HaveDrone.SetActive(false);
				return;
			}

			if (droneData == null || String.IsNullOrEmpty(droneData.Id))
			{
				DroneInfoNotAvailable.SetActive(false);
				NoDrone.SetActive(true);
				HaveDrone.SetActive(false);
				return;
			}

			SupportDroneRef droneRef = Env.play.reference.Get<SupportDroneRef>(droneData.Id);
			SupportDroneLevelRef dlr = Env.play.rules.GetUpgradableLevelForXP<SupportDroneLevelRef>(droneRef, droneData.Xp);
			DronePowerLabel.nonLocalizedText = UIUtil.ToShortString(dlr.power);
			DroneInfoNotAvailable.SetActive(false);
			NoDrone.SetActive(false);
			HaveDrone.SetActive(true);
		}

		/// <summary>
		/// Every factory calls this before any stats are known.
		/// </summary>
		private void StartGettingStats()
		{
			RetryGetPlayerAttributesGroup.SetActive(false);
			WaitingUserGameStatsGO.SetActive(true);
			UserGameStatsGO.SetActive(false);
			InfoNotAvailableGO.SetActive(false);
		}

		/// <summary>
		/// Recomputes _banned from the profile data, so bots always end up not banned, then redraws
		/// the buttons with that value.
		/// </summary>
		private void FinishGettingStats()
		{
			if (_infoUnavailable)
			{
				InfoNotAvailableGO.SetActive(true);
			}
			RetryGetPlayerAttributesGroup.SetActive(false);
			WaitingUserGameStatsGO.SetActive(false);
			UserGameStatsGO.SetActive(true);
			_banned = _profileData != null && _profileData.GetBan();
			InfoPlayerBanned.SetActive(_banned);
			UpdateButtonsVisibillity();
		}
	}
}
