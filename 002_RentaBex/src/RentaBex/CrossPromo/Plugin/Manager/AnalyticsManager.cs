/*
 * Builds analytics events for a Unity game and hands each one to subscribers of AnalyticsEvent
 * through the core application's event manager. A shared header dictionary holds the device,
 * platform, environment and version values; Init fills it once, and every event is built from it.
 * Some events get their own copy of the headers with extra keys, so those keys never reach the
 * shared set. The class also tracks shop sessions, tutorial step timing, one match at a time,
 * screen navigation and app pause or resume, and logs each event through AsmoLogger before
 * queueing it. CheckPrivacy and SetOptOut apply the player's consent to the Amplitude SDK and to
 * Unity Analytics and PerformanceReporting.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using RentaBex.CrossPromo.Plugin.Domain;
using RentaBex.Common.Plugin.Utils;
using RentaBex.CrossPromoUI.Plugin.Domain;
using ExtensionMethods;
using System;
using System.Collections.Generic;
using TorsaNix.Foundation;
using TorsaNix.RestApi;
using UnityEngine.UI;
using UnityEngine.Analytics;
using TorsaNix.Utils.Extensions;

namespace RentaBex.CrossPromo.Plugin.Manager
{
    public class AnalyticsManager : MonoBehaviour
    {
        const string _debugModuleName = "AnalyticsManager";

        /// <summary>
        /// Its text becomes the plugin_version header in Init, so it must be assigned before Init
        /// runs.
        /// </summary>
        public TextAsset version;

        /// <summary>
        /// Set only at the end of Init, so later calls to Init return at once and the boot event
        /// and DLC profile are sent once.
        /// </summary>
        bool initialized = false;
        /// <summary>
        /// Events are queued only while this has at least one subscriber; with none, QueueEvent
        /// drops them after the debug log.
        /// </summary>
        public event Action<AnalyticsItem> AnalyticsEvent;

        /// <summary>
        /// Persisted consent flag that SetOptOut reads and the privacy dialog writes.
        /// </summary>
        static Options.BoolParam amplitudeOptOut = new Options.BoolParam("amplitudeOptOut", true);

        public enum Environments
        {
            dev,
            test,
            prod
        }

        public enum FirstParties
        {
            Steam,
            AppStore,
            GooglePlay,
            Nordadex
        }

        /// <summary>
        /// Each member's name is used as a header key, so renaming a member changes the key sent
        /// with every event.
        /// </summary>
        enum Headers
        {
            playfab_id,
            first_party,
            environment,
            time_session,
            time_session_gameplay,
            is_trial,
            screen_resolution,
            connexion_type,
            plugin_version,
            timezone_client,
            user_id_first_party,
        }

        /// <summary>
        /// Shared header values; the Set* methods overwrite entries by key, so each header holds
        /// only its latest value.
        /// </summary>
        Dictionary<string, object> _headersDic = new Dictionary<string, object>();

        string _context;

        /// <summary>
        /// Pause reason waiting to be sent with the next resume event; it is cleared once that
        /// event is logged.
        /// </summary>
        string _pauseType;
        /// <summary>
        /// Mobile only: records that focus was lost, so a later pause can be told apart from the
        /// device sleeping.
        /// </summary>
        bool _lostFocus;

        public string Context
        {
            get { return _context; }
            set
            {
                _context = value;
                // Restarts the per-context screen counter, so the first screen shown after a
                // context change is reported with count 1.
                _screenCountContext = 1;
            }
        }

        string _shopSessionId;
        bool _didPurchase;
        float _shopSessionUnscaledStart;
        float _shopSessionStart;

        float _tutorialLastStepTime;

        string _matchId;
        float _matchStartTime;

        public void CheckPrivacy(bool force = false)
        {
            // Without force, the dialog shows only when amplitudeOptOut.HasValue is false.
            if (force || !amplitudeOptOut.HasValue)
            {
                // Only ask if we don't have a value recorded.   
                DialogBox.ShowDialog
                (
                    new string[] {"NO", "YES"},
                    "Privacy Options",
                    (DialogBox dialog, Button button) =>
                    {
                        dialog.Dismiss();
                        // Index 0 is the "NO" button, so pressing NO gives OptOut true and
                        // pressing YES gives false.
                        bool OptOut = dialog.buttons.IndexOf(button) == 0;
                        amplitudeOptOut.Value = OptOut;
                        // Applies the new choice at once, not just at the next Init.
                        SetOptOut();
                    },
                    Color.yellow,
                    "Xenoshyft uses analytics data to improve the game and your user experience.\n" +
                    "Do you agree to share anonymized usage data with the game’s developers?\n" +
                    "(You may turn this off in the Options screen at anytime.)"
                );
            }
        }

        public void Init()
        {
            if (initialized)
            {
                return;
            }

            // Opt-out is applied before the boot event below is logged, so the stored choice
            // already holds for it.
            SetOptOut();

            RuntimePlatform platform = Application.platform;
            // Only the two editor platforms get dev; every player build gets prod, and Init never
            // picks test.
            if (platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor)
            {
                // Editor builds are test builds, and we don't want them to get mixed up with store-downloaded live players.
                SetEnvironnement(Environments.dev);
            }
            else
            {
                SetEnvironnement(Environments.prod);
            }
            // iOS and Android also record the local social user id; every other platform is tagged
            // FirstParties.Steam and has no first-party user id set.
            if (platform == RuntimePlatform.IPhonePlayer)
            {
                SetFirstParty(FirstParties.AppStore);
                SetFirstPartyUser(Social.localUser.id);
            }
            else if (platform == RuntimePlatform.Android)
            {
                SetFirstParty(FirstParties.GooglePlay);
                SetFirstPartyUser(Social.localUser.id);
            }
            else
            {
                SetFirstParty(FirstParties.Steam);
            }
            SetIsTrial(false);
            SetScreenResolution(Screen.currentResolution.width, Screen.currentResolution.height);
            SetPluginVersion(version.text);
            SetLocalTimezone();
            SetConnectionType();
            SetPlayfabId("not_applicable");

            // The headers are filled above first, so the boot event carries them; DlcProfile may
            // send nothing if expansions are not ready yet.
            LogAppBoot();
            DlcProfile();

            initialized = true;
        }

        void SetOptOut()
        {
            bool optOut = amplitudeOptOut.Value;
            Amplitude.Instance.setOptOut(optOut);
            // Tracking is limited and device stats are off whatever the choice; only the enabled
            // flags follow the opt-out value.
            Analytics.limitUserTracking = true;
            Analytics.deviceStatsEnabled = false;
            Analytics.enabled = !optOut;
            PerformanceReporting.enabled = !optOut;
        }

        void OnEnable()
        {
            // Starts the clock that SetCurrentScreen uses to measure time spent on the previous
            // screen.
            _elapsedTime = Time.unscaledTime;
        }

        void OnApplicationPause(bool pause)
        {
            // Pause and resume while the intro movie plays are not tracked.
            if (IntroMovie.playing) return;

            RuntimePlatform platform = Application.platform;
            if (platform == RuntimePlatform.IPhonePlayer || platform == RuntimePlatform.Android)
            {
                // If we've lost focus we were minimized, otherwise we assume the device went to sleep
                if (pause)
                {
                    // Mobile: if focus was lost first, the app was minimized; if not, the pause is
                    // recorded as sleep_mode_idle.
                    _pauseType = (_lostFocus) ? "minimize" : "sleep_mode_idle";
                }
                else
                {
                    // Sends the stored reason with the resume event, then clears it so a later
                    // resume does not reuse it.
                    LogAppBoot("resume", _pauseType);
                    _pauseType = null;
                }
            }
        }

        void OnApplicationFocus(bool focus)
        {
            if (IntroMovie.playing) return;

            RuntimePlatform platform = Application.platform;
            // Desktop players use focus alone for minimize and resume; on other platforms focus
            // only feeds _lostFocus for OnApplicationPause.
            if (platform == RuntimePlatform.OSXPlayer || platform == RuntimePlatform.WindowsPlayer)
            {
                if (!focus)
                {
                    _pauseType = "minimize";
                }
                else
                {
                    LogAppBoot("resume", _pauseType);
                    _pauseType = null;
                }
            }
            else
            {
                _lostFocus = !focus;
            }
        }

        string GetHeaderName(Headers header)
        {
            // Gives the enum member's name, for example Headers.playfab_id gives "playfab_id".
            return Enum.GetName(typeof(Headers), header);
        }

        public void SetPlayfabId(string id)
        {
            _headersDic[GetHeaderName(Headers.playfab_id)] = id;
        }

        public void SetFirstParty(FirstParties firstParty)
        {
            _headersDic[GetHeaderName(Headers.first_party)] = firstParty;
        }

        public void SetFirstPartyUser(string userID)
        {
            _headersDic[GetHeaderName(Headers.user_id_first_party)] = userID;
        }

        public void SetEnvironnement(Environments env)
        {
            _headersDic[GetHeaderName(Headers.environment)] = env;
        }

        public void SetTimeSession(float timeSession)
        {
            // Rounded to three decimals, so 12.34567 is stored as 12.346.
            _headersDic[GetHeaderName(Headers.time_session)] = (float)Math.Round(timeSession, 3);
        }

        public void SetTimeSessionGameplay(float timeSessionGameplay)
        {
            _headersDic[GetHeaderName(Headers.time_session_gameplay)] = (float)Math.Round(timeSessionGameplay, 3);
        }

        public void SetIsTrial(bool isTrial)
        {
            _headersDic[GetHeaderName(Headers.is_trial)] = isTrial;
        }


        public void SetScreenResolution(int w, int h)
        {
            _headersDic[GetHeaderName(Headers.screen_resolution)] = string.Format("{0}x{1}", w, h);
        }

        public void SetPluginVersion(string version)
        {
            _headersDic[GetHeaderName(Headers.plugin_version)] = version;
        }

        public void SetLocalTimezone()
        {
            System.TimeZone localZone = System.TimeZone.CurrentTimeZone;
            TimeSpan currentOffset = localZone.GetUtcOffset(DateTime.Now);
            // The UTC offset in minutes as text, for example "330" for UTC+5:30 or "-300" for
            // UTC-5.
            _headersDic[GetHeaderName(Headers.timezone_client)] = currentOffset.TotalMinutes.ToString();
        }

        public void SetConnectionType()
        {
            string connect = null;
            switch (Application.internetReachability)
            {
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    connect = "wifi";
                    break;

                case NetworkReachability.ReachableViaCarrierDataNetwork:
                // Carrier data and every other reachability value, including NotReachable, fall
                // through to "3G".
                default:
                    connect = "3G";
                    break;
            }
            _headersDic[GetHeaderName(Headers.connexion_type)] = connect;
        }

        public void LogAppBoot(string launchMethod = "boot", string pauseType = null)
        {
            // launch_method is "boot" at startup and "resume" when called from the pause and focus
            // handlers.
            var data = new AnalyticsAppBootItem(_headersDic)
            {
                launch_method = launchMethod,
                pause_type = pauseType
            };
            LogEvent(data);
        }

        void LogEvent(AnalyticsItem item)
        {
            // The debug log gets a Hashtable built from the item's dictionary before the item is
            // queued.
            AsmoLogger.Debug(_debugModuleName, string.Format("{0} Event", item.MetricName), new System.Collections.Hashtable(item.ToDictionary()));
            QueueEvent(item);
        }

        public void NavigateOnScreen(String navigationAction, ShowcaseProduct product)
        {
            // Logs a navigation action without changing screens: the current screen is passed as
            // the new one, so previous and current are the same.
            SetCurrentScreen(_screen, navigationAction, product);
        }

        /// <summary>
        /// Screen state shared by all SetCurrentScreen calls: the last screen name, the overall and
        /// per-context counters, and when the last screen began.
        /// </summary>
        string _screen = "not_applicable";
        uint _screenCount = 1;
        uint _screenCountContext = 1;
        float _elapsedTime = float.MinValue;
        public void SetCurrentScreen(String currentScreen, String navigationAction, ShowcaseProduct product = null)
        {
            AnalyticsScreenDisplayItem data = new AnalyticsScreenDisplayItem(_headersDic);
            // The old screen is read before _screen is overwritten; reversing these two steps
            // would report the new screen as previous too.
            data.ScreenPrevious = _screen;
            _screen = currentScreen;
            data.ScreenCurrent = currentScreen;
            data.ScreenPreviousNavAction = navigationAction;
            // Post-increment, so the first event reports 1, the next 2, and so on.
            data.ScreenCount = _screenCount++;
            data.Product = product;
            // Per-context fields are filled only while a Context is set; otherwise the context
            // counter is left as it is.
            if (Context != null)
            {
                data.Context = Context;
                data.ScreenCountContext = _screenCountContext++;
            }
            // Time since the last screen change, rounded to milliseconds: a change at 10.0 and the
            // next at 12.3456 give 2.346.
            data.TimeScreenPreviousSec = (float)Math.Round(Time.unscaledTime - _elapsedTime, 3);
            // Unscaled time is used, so time spent with timeScale at 0 still counts.
            _elapsedTime = Time.unscaledTime;
            AsmoLogger.Debug(_debugModuleName, string.Format("{0} Event", data.MetricName), new System.Collections.Hashtable(data.ToDictionary()));
            QueueEvent(data);
        }

        public void TrackAdDisplay(AnalyticsAdDisplayItem.AdTypes adType, bool isSkippable, bool isSkipped, float duration)
        {
            AnalyticsAdDisplayItem data = new AnalyticsAdDisplayItem(_headersDic);
            data.AdType = adType;
            data.IsSkippable = isSkippable;
            data.IsSkipped = isSkipped;
            data.Time = duration;
            AsmoLogger.Debug(_debugModuleName, string.Format("{0} Event", data.MetricName), new System.Collections.Hashtable(data.ToDictionary()));
            QueueEvent(data);
        }

        void QueueEvent(AnalyticsItem item)
        {
            if (AnalyticsEvent != null)
            {
                CoreApplication.Instance.EventManager.QueueEvent<AnalyticsItem>(AnalyticsEvent, item);
            }
        }

        public void ShopStart() 
        {
            _shopSessionUnscaledStart = Time.unscaledTime;
            _shopSessionStart = Time.time;
            // The session id is kept in PlayerPrefs, so once created the same id is reused by
            // every later shop session on this device.
            _shopSessionId = PlayerPrefs.GetString("ShopSessionId", string.Empty);
            if (string.IsNullOrEmpty(_shopSessionId))
            {
                _shopSessionId = SystemInfo.deviceUniqueIdentifier;
                if (_shopSessionId == SystemInfo.unsupportedIdentifier)
                {
                    // If the device has no unique id, a value from UtcNow ticks run through Md5Sum
                    // is stored instead.
                    _shopSessionId = DateTime.UtcNow.Ticks.ToString().Md5Sum();
                }
                PlayerPrefs.SetString("ShopSessionId", _shopSessionId);
            }
            _didPurchase = false;

            // A copy is used so the shop keys are not added to the shared headers.
            var headersDic = new Dictionary<string, object>(_headersDic);
            headersDic["shop_session_id"] = _shopSessionId;
            headersDic["entry_point"] = "shop_button";

            var item = new AnalyticsItem(headersDic, "SHOP_START");
            LogEvent(item);
        }

        public void ShopItemFocusClosed(UnityEngine.Purchasing.Product product, Expansion expansion)
        {
            ShopItemFocus(product, expansion, false, false);
        }

        public void ShopItemFocusPurchased(UnityEngine.Purchasing.Product product, Expansion expansion, bool success)
        {
            ShopItemFocus(product, expansion, true, success);
        }

        /// <summary>
        /// A null expansion logs an exception and sends nothing; a null store product gives
        /// fallback price and currency fields.
        /// </summary>
        public void ShopItemFocus(UnityEngine.Purchasing.Product product, Expansion expansion, bool purchased, bool purchaseSuccess)
        {
            if(expansion == null)
            {
                Debug.LogException(new Exception("Error getting expansion data."));
                return;
            }

            if (purchased)
            {
                // Only ever set to true here; ShopStart resets it to false and ShopStop reports
                // it.
                _didPurchase = true;
            }

            var headersDic = new Dictionary<string, object>(_headersDic);
            headersDic["shop_session_id"] = _shopSessionId;
            headersDic["entry_point"] = "shop_button";
            headersDic["product_id"] = expansion.title;
            // With no store product the price text is built from the USD price, for example
            // USDPrice 4.99 gives "USD4.99".
            headersDic["item_price_currency"] = (product != null) ? product.metadata.localizedPriceString : string.Format("USD{0}", expansion.USDPrice);
            headersDic["price"] = expansion.USDPrice;
            headersDic["quantity"] = 1;
            headersDic["transaction_currency"] = (product != null) ? product.metadata.isoCurrencyCode : "Unknown";
            headersDic["item_view"] = true;
            headersDic["item_purchase"] = purchased;
            headersDic["item_purchase_confirmed_user"] = purchased;
            headersDic["item_purchase_confirmed_first_party"] = purchaseSuccess;
            headersDic["purchases_outside_shop"] = false;
            // Sticky: once a successful purchase has set the PlayerPrefs flag, every later focus
            // event reports is_buyer true.
            headersDic["is_buyer"] = purchaseSuccess || PlayerPrefs.GetInt("is_buyer", 0) != 0;
            if (purchaseSuccess)
            {
                PlayerPrefs.SetInt("is_buyer", 1);
            }

            var item = new AnalyticsItem(headersDic, "SHOP_ITEMFOCUS");
            LogEvent(item);
        }

        public void ShopStop()
        {
            var headersDic = new Dictionary<string, object>(_headersDic);
            headersDic["shop_session_id"] = _shopSessionId;
            headersDic["did_purchase"] = _didPurchase;
            // Unscaled time covers the whole visit; scaled time below stops while timeScale is 0.
            // A visit from unscaled 100 to 160 with 20 s at timeScale 0 gives 60 here and 40
            // below.
            headersDic["time_delta_startstop_sec"] = Time.unscaledTime - _shopSessionUnscaledStart;
            headersDic["time_active_sec"] = Time.time - _shopSessionStart;

            var item = new AnalyticsItem(headersDic, "SHOP_STOP");
            LogEvent(item);
        }

        public void FriendAdd(int friendCount)
        {
            AnalyticsFriendItem data = new AnalyticsFriendItem(_headersDic, "add", friendCount);
            LogEvent(data);
        }

        public void FriendRemove(int friendCount)
        {
            AnalyticsFriendItem data = new AnalyticsFriendItem(_headersDic, "remove", friendCount);
            LogEvent(data);
        }

        public void FriendInvite(int friendCount)
        {
            AnalyticsFriendItem data = new AnalyticsFriendItem(_headersDic, "invite", friendCount);
            LogEvent(data);
        }

        public void FriendIgnore(int friendCount)
        {
            AnalyticsFriendItem data = new AnalyticsFriendItem(_headersDic, "ignore", friendCount);
            LogEvent(data);
        }

        public void TutorialStart()
        {
            // Sets the start point for the first step's TimeOnStep.
            _tutorialLastStepTime = Time.time;
        }

        public void TutorialStep(string stepID, int stepNumber, bool stepCompleted, bool everCompleted)
        {
            AnalyticsTutorialItem data = new AnalyticsTutorialItem(_headersDic)
            {
                StepId = stepID,
                StepSequenceNumber = stepNumber,
                StepStatus = stepCompleted ? "completed" : "quit",
                TimeOnStep = Time.time - _tutorialLastStepTime,
                IsTutoComplete = everCompleted
            };
            // The stamp is reset after the item is built, so each step measures only its own time.
            _tutorialLastStepTime = Time.time;
            LogEvent(data);
        }

        public void NordadexAccount(bool acceptEmails)
        {
            var headersDic = new Dictionary<string, object>(_headersDic);
            headersDic["is_email_opt_in"] = acceptEmails;

            var item = new AnalyticsItem(headersDic, "CREATE_TORSANIX_ACCOUNT");
            LogEvent(item);
        }

        public void PushNotification(string title, string subtitle, string message)
        {
            var headersDic = new Dictionary<string, object>(_headersDic);
            headersDic["title"] = title;
            headersDic["title_2"] = subtitle;
            headersDic["message"] = message;

            var item = new AnalyticsItem(headersDic, "PUSH_NOTIFICATION");
            LogEvent(item);
        }
        public void MatchStart(string matchId, Game game)
        {
            // Only one match is tracked at a time; a second start before MatchStop logs an
            // exception and sends nothing.
            if (!string.IsNullOrEmpty(_matchId))
            {
                Debug.LogException(new Exception("[Analytics] Match already in progress"));
                return;
            }
            _matchId = matchId;
            _matchStartTime = Time.time;
            // Online is the inverse of Game.soloPlay, and the invitation fields come from
            // NordadexManager.instance.
            AnalyticsMatchItem item = AnalyticsMatchItem.MatchStart(_headersDic, _matchId, game, !Game.soloPlay, Game.gameStartMode, NordadexManager.instance.acceptedInvitation, (NordadexManager.instance.invitationsSent > 0));
            LogEvent(item);
        }

        public void MatchStop(Game game, string endReason)
        {
            if (string.IsNullOrEmpty(_matchId))
            {
                Debug.LogException(new Exception("[Analytics] No match to stop"));
                return;
            }
            // Match duration is scaled time since MatchStart.
            AnalyticsMatchItem item = AnalyticsMatchItem.MatchStop(_headersDic, _matchId, game, !Game.soloPlay, Game.gameStartMode,  Game.Round, Time.time - _matchStartTime, endReason, false, false);
            LogEvent(item);
            // Cleared only after the stop event is sent, so the next MatchStart is allowed.
            _matchId = null;
        }

        public void AchievementUnlock(AchievementID id)
        {
            AnalyticsItem item = new AnalyticsItem(new Dictionary<string, object>(_headersDic) { { "achievement_id", id } }, "ACHIEVEMENT_UNLOCK");
            LogEvent(item);
        }

        public void DlcProfile()
        {
            // Until expansions are initialized, nothing is sent; the early return leaves no
            // profile for this call.
            if (!ExpansionManager.Initialized) return; // Device info not yet available -> can't check entitlement

            List<Expansion> available = ExpansionManager.AvailableExpansions();
            List<ExpansionID> withDLC = new List<ExpansionID>(available.Count - 1);
            foreach (Expansion e in available)
            {
                // The base game is left out, so the list holds only DLC ids.
                if (e.id != ExpansionID.BaseGame)
                {
                    withDLC.Add(e.id);
                }
            }
            // Sorting orders the ids by their enum values, so the same owned set always gives the
            // same string.
            withDLC.Sort(); // To ensure that the string is always formatted in the same consistent way
            string ids = string.Empty;
            // Joins with ";": ids A and B give "A;B", a single id gives just its name, and no DLC
            // gives an empty string.
            for (int i = 0; i < withDLC.Count; i++)
            {
                if (i > 0)
                {
                    ids += ";" + withDLC[i];
                }
                else
                {
                    ids = withDLC[i].ToString();
                }
            }
            
            var item = new AnalyticsItem(new Dictionary<string, object>(_headersDic) { { "dlc_id", ids }, { "entitlement", "permanent" } }, "DLC_PROFILE");
            LogEvent(item);
        }

        public void CrosspromotionOpen()
        {
            AnalyticsItem item = new AnalyticsItem(new Dictionary<string, object>(_headersDic) { { "type", "more_games" } }, "CROSSPROMO_OPENED");
            LogEvent(item);
        }

        public void CrosspromotionRedirect(bool mainPage, string productName, bool digital)
        {
            // Each flag maps to a fixed label: mainPage chooses main_page or details_page, and
            // digital chooses digital or board.
            AnalyticsItem item = new AnalyticsItem(new Dictionary<string, object>(_headersDic) { { "origin", mainPage ? "main_page" : "details_page" }, { "target_name", productName }, { "product_type", digital ? "digital" : "board" } }, "CROSSPROMO_REDIRECTED");
            LogEvent(item);
        }
    }
}
