/*
 * Holds string constants for store pages, the leaderboard id and stored-value keys, plus enums
 * naming analytics parameters, events and screen origins. It derives from MonoBehaviour but
 * exposes only constants and nested enums.
 */
using UnityEngine;

namespace ColorTwist
{
public class Constants : MonoBehaviour {

	//url
	public const string k_AppStoreLinkFull = "https://itunes.apple.com/app/id000000000"; //ios app store
	public const string k_AppStoreLink = "itms-apps://itunes.apple.com/app/id000000000"; //ios app store
	public const string k_GooglePlayLinkFull = "https://play.google.com/store/apps/details?id=com.example.colortwist";
	public const string k_GooglePlayLink = "market://details?id=com.example.colortwist"; //android app store
	public const string k_FacebookLink = "https://www.facebook.com";

	//Leaderboard
	public const string k_Leaderboard = "LEADERBOARD_ID";

	/// <summary>
	/// Members are numbered 0 to 11 in declaration order, so inserting one shifts the numbers of
	/// all that follow.
	/// </summary>
	public enum eAnalyticsValues
	{
		coin_balance,
		game_time,
		coins_collected,
		score,
		revive,
		origin,
		coins_spent,
		fail_reason,
		log_timed_event,
		coins_rewarded,
		socialService,
		seconds_left
	}
		
	/// <summary>
	/// The same ordering rule applies: inserting a member renumbers every later event.
	/// </summary>
	public enum eAnalyticsEvents
	{
		share,
		leaderboard,
		more_games,
		achievements,
		rate_us_impression,
		rate_us,
		no_ads_impression,
		no_ads,
		no_ads_completed,
		RV_coins_impression,
		RV_coins,
		RV_coins_complete,
		RV_revive_impression,
		RV_revive,
		RV_revive_skip,
		RV_revive_complete,
		played,
		character_shop_impression,
		character_shop,
		character_purchase_itemid,
		character_purchase_completed_itemid,
		ad_show,
		attempt_length,
		start_screen_length,
		end_screen_length,
		shop_length
	}

	public enum eOrigin
	{
		start_screen, 
		end_screen
	}
	public const string k_FirstRun = "FirstRun";
	public const string k_ReviveCountDown = "ReviveCountDown";
}
}
