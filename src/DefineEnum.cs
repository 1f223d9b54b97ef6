/*
 * Defines the enums shared across the game: ad banner size and position, song and theme unlock
 * states, video reward kinds, and the event names that TopBar passes to
 * AnalysticHelper.ButtonClick.
 */
using UnityEngine;

public enum IronSourceBannerSize
{
    BANNER = 1,
    LARGE_BANNER = 2,
    RECTANGLE_BANNER = 3,
    /// <summary>
    /// Still holds value 4, and each size keeps its explicit number whatever the declaration order.
    /// </summary>
    [System.Obsolete]
    TABLET_BANNER = 4,
    SMART_BANNER = 5
}

public enum IronSourceBannerPosition
{
    TOP = 1,
    BOTTOM = 2
}

public enum SONGTYPE
{
    VIDEO = 0,
    OPEN,
    LOCK,
    INVITE
}

/// <summary>
/// ThemeList lets a tap on the centred theme lock the carousel only when its status is CURRENT or
/// OPENED.
/// </summary>
public enum THEME_STATUS
{
    LOCKED = 0,
    CURRENT,
    OPENED,
}

public enum VIDEOREWARD
{
    SKIPABLE = 0,
    UNLOCKBALL,
    UNLOCKTHEME,
    UNLOCKSONG,
    CONTINUE,
    GETDIAMOND,
}

public enum FREEVIDEO_TYPE
{
    SONG = 0,
    BALL,
    THEME,
    DIAMOND,
}

public enum FIRE_EVENT
{
    Start,
    Play,
    Continue,
    Finish,
    Button_Menu,
    Button_FreeVideo,
    Button_Share,
    Button_Tips,
    Button_Replay,
    Button_DailyReward,
    Button_Shop,
    Button_Settings,
    Button_Rate_Us,
    Button_Remove_Ads,
    Wrong_Play,
    Wrong_Play_Fixed,
    DailyReward_1,
    DailyReward_2,
    DailyReward_3,
    DailyReward_4,
    DailyReward_5,
    Change_Language,
    Change_Theme,
    Change_Ball,
    VideoNoneSkipable_Attempt,
    VideoNoneSkipable_Play,
    VideoNoneSkipable_Finish,
    VideoSkipable_Attempt,
    VideoSkipable_Play,
    VideoSkipable_Finish,
    PreviewSong,
    Facebook_Login,
    Facebook_Share,
    Friend_Rank_View,
    Global_Rank_View
}

public enum LOGIN_TYPE
{
    New_User = 0,
    Existing_User
}
