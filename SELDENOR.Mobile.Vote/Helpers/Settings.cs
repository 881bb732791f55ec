/*
 * Keeps the app's persistent state in Xamarin.Essentials Preferences, which stores only simple
 * values, so most data is serialized to JSON with Newtonsoft.Json and read back on each access.
 * Per-id data is kept as one dictionary per key. Setters read the whole map, copy it, change one
 * entry and write everything back, and getters look up the id and yield a default when it is
 * absent. Some values are single slots holding one (id, value) pair, so only one game or quiz is
 * tracked at a time, and a null id clears the slot. Nothing is cached: each getter returns a fresh
 * object, so changes persist only through the matching setter.
 */
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SELDENOR.Mobile.Core.Models.Config;
using Xamarin.Essentials;

namespace SELDENOR.Mobile.Vote.Helpers
{
    public class Settings : IApplicationSettings
    {
        private static IApplicationSettings _instance;
        /// <summary>
        /// The instance is created lazily on first access and then reused for every later read of
        /// Instance.
        /// </summary>
        public static IApplicationSettings Instance => _instance ?? (_instance = new Settings());

        #region Constants

        private const string SettingsKey = "settings_key";
        private static readonly string SettingsDefault = string.Empty;
        private const string CurrentUserKey = "CurrentUser";
        private const string PushNotificationInstallationIdKey = "__NHInstallationId";

        #endregion


        /// <summary>
        /// The user is kept as JSON under CurrentUserKey. Assigning null removes the key, and a
        /// missing or empty stored value both read as null.
        /// </summary>
        public UserData CurrentUser
        {
            get
            {
                var rawValue = Preferences.Get(CurrentUserKey, string.Empty);

                if (String.IsNullOrEmpty(rawValue))
                    return null;
                return JsonConvert.DeserializeObject<UserData>(rawValue);

            }
            set
            {
                if (value == null)
                {
                    Preferences.Remove(CurrentUserKey);
                    return;
                }
                var valueString = JsonConvert.SerializeObject(value);
                Preferences.Set(CurrentUserKey, valueString);
            }
        }

        public string GeneralSettings
        {
            get => Preferences.Get(SettingsKey, SettingsDefault);

            set => Preferences.Set(SettingsKey, value);
        }

        /// <summary>
        /// The property is read-only, but the first read generates a GUID and saves it, so every
        /// later read returns that same id until the preference is removed. A stored value that is
        /// not a GUID makes Guid.Parse throw.
        /// </summary>
        public Guid? PushNotificationInstallationId
        {
            get
            {
                var installationId = Preferences.Get(PushNotificationInstallationIdKey, null);

                Guid installationGuid;

                //No Registration id yet stored
                if (String.IsNullOrEmpty(installationId))
                {
                    //Create one and save.
                    installationGuid = Guid.NewGuid();
                    Preferences.Set(PushNotificationInstallationIdKey, installationGuid.ToString());
                }
                else
                {
                    //Convert it back out.
                    installationGuid = Guid.Parse(installationId);
                }

                return installationGuid;
            }
        }

        /// <summary>
        /// Tags are stored as a JSON array under the key "Tags", which comes from the property
        /// name, so renaming the property changes where they are stored.
        /// </summary>
        public string[] Tags
        {
            get
            {
                var valueString = Preferences.Get(nameof(Tags), string.Empty);

                return JsonConvert.DeserializeObject<string[]>(valueString);
            }
            set
            {
                var valueString = JsonConvert.SerializeObject(value);
                Preferences.Set(nameof(Tags), valueString);
            }
        }

        /// <summary>
        /// A missing or blank value reads as an empty dictionary. Because each read deserializes
        /// anew, adding entries to the returned dictionary changes nothing until it is assigned
        /// back.
        /// </summary>
        public Dictionary<string, bool> PushNotifications
        {
            get
            {
                var valueString = Preferences.Get(nameof(PushNotifications), string.Empty);

                if (string.IsNullOrWhiteSpace(valueString))
                {
                    return new Dictionary<string, bool>();
                }
                   

                return JsonConvert.DeserializeObject<Dictionary<string, bool>>(valueString);
            }
            set
            {
                var valueString = JsonConvert.SerializeObject(value);
                Preferences.Set(nameof(PushNotifications), valueString);
            }
        }

        /// <summary>
        /// This helper backs the per-id maps. A missing, blank or malformed value becomes a new T,
        /// because deserialization errors are swallowed. Callers therefore never receive null and
        /// can look up keys directly.
        /// </summary>
        private T GetSettingsValue<T>(string key) where T : class, new()
        {
            var valueString = Preferences.Get(key, null);
            T result = null;

            if (!string.IsNullOrWhiteSpace(valueString))
            {
                try
                {
                    result = JsonConvert.DeserializeObject<T>(valueString);
                }
                catch { }
            }

            return result ?? new T();
        }

        /// <summary>
        /// Overwrites the whole key with the serialized value; the type constraint matches
        /// GetSettingsValue.
        /// </summary>
        private void SaveSettingsValue<T>(string key, T value) where T : class, new()
        {
            var valueString = JsonConvert.SerializeObject(value);
            Preferences.Set(key, valueString);
        }

        /// <summary>
        /// A stored entry may carry the full design as a nested JSON string. When present, that
        /// string replaces the entry, but the entry's DesignModifiedAt is copied onto the parsed
        /// design, so the time recorded in the map wins. An unknown id returns null.
        /// </summary>
        public DesignConfig GetAppDesignById(string id)
        {
            var design = GetSettingsValue<Dictionary<string, DesignConfig>>("AppDesigns");

            if (design.TryGetValue(id, out DesignConfig result) &&
                !string.IsNullOrEmpty(result.JsonString))
            {
                var resultFromString = JsonConvert.DeserializeObject<DesignConfig>(result.JsonString);
                resultFromString.DesignModifiedAt = result.DesignModifiedAt;
                result = resultFromString;
            }

            return result;
        }

        public void SetAppDesignById(string id, DesignConfig value)
        {
            // Copying into a new dictionary and then indexing adds the id or replaces its existing
            // entry, leaving the other ids as stored.
            var design = new Dictionary<string, DesignConfig>(GetSettingsValue<Dictionary<string, DesignConfig>>("AppDesigns"))
            {
                [id] = value
            };

            SaveSettingsValue("AppDesigns", design);
        }

        /// <summary>
        /// An unknown vote id returns null, not an empty array.
        /// </summary>
        public uint[] GetAppVotesById(uint voteId)
        {
            var votes = GetSettingsValue<Dictionary<uint, uint[]>>("AppVotes");
            votes.TryGetValue(voteId, out uint[] result);
            return result;
        }

        public void SetAppVotesById(uint voteId, uint[] answerIds)
        {
            var votes = new Dictionary<uint, uint[]>(GetSettingsValue<Dictionary<uint, uint[]>>("AppVotes"))
            {
                [voteId] = answerIds
            };

            SaveSettingsValue("AppVotes", votes);
        }

        /// <summary>
        /// Unlike the per-id maps, this property bypasses GetSettingsValue, so a malformed stored
        /// value throws during deserialization. Assigning null is ignored and leaves the stored
        /// check-ins untouched.
        /// </summary>
        public IDictionary<uint, bool> AppCheckIns
        {
            get
            {
                var appCheckIns = Preferences.Get("AppCheckIns", null);

                if (string.IsNullOrEmpty(appCheckIns))
                {
                    return new Dictionary<uint, bool>();
                }

                return JsonConvert.DeserializeObject<IDictionary<uint, bool>>(appCheckIns);
            }
            set
            {
                if (value != null)
                {
                    Preferences.Set("AppCheckIns", JsonConvert.SerializeObject(value));
                }
            }
        }

        /// <summary>
        /// The date is written with the current culture's default DateTime format and read back
        /// with DateTime.TryParse. Anything that fails to parse reads as null.
        /// </summary>
        public DateTime? RatingDate
        {
            get
            {
                return DateTime.TryParse(Preferences.Get("RatingDate", null), out DateTime result) ? result : (DateTime?)null;
            }
            set
            {
                Preferences.Set("RatingDate", value.HasValue ? value.Value.ToString() : null);
            }
        }

        /// <summary>
        /// Uses the key "StandaloneGSDBModifiedAtDate", which is separate from the per-app
        /// "StandaloneGSDBModifiedAt" map used by GetQuizDatabaseModifiedAt, so the two never share
        /// a value.
        /// </summary>
        public DateTime? StandaloneGSDBModifiedAt
        {
            get
            {
                return DateTime.TryParse(Preferences.Get("StandaloneGSDBModifiedAtDate", null), out DateTime result) ? result : (DateTime?)null;
            }
            set
            {
                Preferences.Set("StandaloneGSDBModifiedAtDate", value.HasValue ? value.Value.ToString() : null);
            }
        }

        /// <summary>
        /// When nothing is stored, this gives an empty AppDictionary rather than null.
        /// </summary>
        public AppDictionary GetAppDictionary()
        {
            return GetSettingsValue<AppDictionary>("AppDictionary");
        }

        public void SetAppDictionary(AppDictionary value)
        {
            SaveSettingsValue("AppDictionary", value);
        }

        /// <summary>
        /// An id that was never stored reads as 0.
        /// </summary>
        public uint GetClickerClickCountById(uint id)
        {
            var clickerCounts = GetSettingsValue<Dictionary<uint, uint>>("ClickerClickCount");
            clickerCounts.TryGetValue(id, out uint result);
            return result;
        }

        public void SetClickerClickCountById(uint id, uint count)
        {
            var clickerCounts = new Dictionary<uint, uint>(GetSettingsValue<Dictionary<uint, uint>>("ClickerClickCount"))
            {
                [id] = count
            };

            SaveSettingsValue("ClickerClickCount", clickerCounts);
        }

        /// <summary>
        /// An unknown app id returns null.
        /// </summary>
        public DateTime? GetQuizDatabaseModifiedAt(string appId)
        {
            var appIds = GetSettingsValue<Dictionary<string, DateTime?>>("StandaloneGSDBModifiedAt");
            appIds.TryGetValue(appId, out DateTime? result);
            return result;
        }

        public void SetQuizDatabaseModifiedAt(string appId, DateTime? date)
        {
            var appIds = new Dictionary<string, DateTime?>(GetSettingsValue<Dictionary<string, DateTime?>>("StandaloneGSDBModifiedAt"))
            {
                [appId] = date
            };

            SaveSettingsValue("StandaloneGSDBModifiedAt", appIds);
        }

        /// <summary>
        /// An unknown quiz id returns default(DateTime), which is DateTime.MinValue.
        /// </summary>
        public DateTime GetQuizExpirationById(uint id)
        {
            var expirationTimes = GetSettingsValue<Dictionary<uint, DateTime>>("QuizStatus");
            expirationTimes.TryGetValue(id, out DateTime result);
            return result;
        }

        /// <summary>
        /// Writes two maps: the expiration instant itself, and under "QuizValidities" the time left
        /// until that instant as measured now.
        /// </summary>
        public void SetQuizExpirationById(uint id, DateTime expirationValue)
        {
            var expirationTimes = new Dictionary<uint, DateTime>(GetSettingsValue<Dictionary<uint, DateTime>>("QuizStatus"))
            {
                [id] = expirationValue
            };

            SaveSettingsValue("QuizStatus", expirationTimes);

            // The stored span is negative when expirationValue has already passed. It is saved
            // once and does not shrink afterwards, so GetQuizValidityById returns the span as
            // computed here.
            var validityTimes = new Dictionary<uint, TimeSpan>(GetSettingsValue<Dictionary<uint, TimeSpan>>("QuizValidities"));

            var now = DateTime.Now;
            // Removes the current time's fraction of a second (down to the tick, as the token's
            // own validity does) before subtracting. For example, now 12:00:05.750 with
            // expiration 12:01:00 stores 55 s rather than 54.25 s.
            validityTimes[id] = expirationValue - now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond)); //Round up to seconds

            SaveSettingsValue("QuizValidities", validityTimes);
        }

        /// <summary>
        /// An unknown id returns TimeSpan.Zero.
        /// </summary>
        public TimeSpan GetQuizValidityById(uint id)
        {
            var validityTimes = GetSettingsValue<Dictionary<uint, TimeSpan>>("QuizValidities");
            validityTimes.TryGetValue(id, out TimeSpan result);
            return result;
        }

        /// <summary>
        /// An unknown id returns null. Otherwise the answers come back as a freshly deserialized
        /// collection.
        /// </summary>
        public IEnumerable<SELDENOR.Mobile.Core.Models.SignalR.Answer> GetQuizAnswersById(uint id)
        {
            var quizes = GetSettingsValue<Dictionary<uint, IEnumerable<SELDENOR.Mobile.Core.Models.SignalR.Answer>>>("QuizAnswers");
            quizes.TryGetValue(id, out IEnumerable<SELDENOR.Mobile.Core.Models.SignalR.Answer> result);
            return result;
        }

        public void SetQuizAnswersById(uint id, IEnumerable<SELDENOR.Mobile.Core.Models.SignalR.Answer> answers)
        {
            var quizes = new Dictionary<uint, IEnumerable<SELDENOR.Mobile.Core.Models.SignalR.Answer>>(GetSettingsValue<Dictionary<uint, IEnumerable<SELDENOR.Mobile.Core.Models.SignalR.Answer>>>("QuizAnswers"))
            {
                [id] = answers
            };

            SaveSettingsValue("QuizAnswers", quizes);
        }

        /// <summary>
        /// Only one quiz's flag is stored at a time. Asking about any other id, or asking when
        /// nothing is stored, gives null rather than false.
        /// </summary>
        public bool? IsQuizActive(uint id)
        {
            var activeQuiz = Preferences.Get("ActiveQuiz", null);
            if (activeQuiz != null)
            {
                var item = JsonConvert.DeserializeObject<Tuple<uint, bool>>(activeQuiz);
                if (item != null && item.Item1 == id)
                {
                    return item.Item2;
                }
            }

            return null;
        }

        /// <summary>
        /// A null id clears the slot. Any other id overwrites whichever quiz was stored, with
        /// isActive defaulting to true.
        /// </summary>
        public void SetActiveQuiz(uint? id, bool isActive = true)
        {
            if (id == null)
            {
                if (Preferences.ContainsKey("ActiveQuiz"))
                {
                    Preferences.Remove("ActiveQuiz");
                }

                return;
            }

            var value = JsonConvert.SerializeObject(new Tuple<uint, bool>(id.Value, isActive));
            Preferences.Set("ActiveQuiz", value);
        }

        /// <summary>
        /// An unknown game reads as TimeSpan.Zero.
        /// </summary>
        public TimeSpan GetGameTimeById(uint gameId)
        {
            var gameTimes = GetSettingsValue<Dictionary<uint, TimeSpan>>("QuizGameTime");
            gameTimes.TryGetValue(gameId, out TimeSpan result);
            return result;
        }

        /// <summary>
        /// Adds to the stored time instead of replacing it: 2 minutes stored plus 30 seconds saves
        /// 2:30.
        /// </summary>
        public void AddOrUpdateGameTime(uint gameId, TimeSpan time)
        {
            var gametime = new Dictionary<uint, TimeSpan>(GetSettingsValue<Dictionary<uint, TimeSpan>>("QuizGameTime"));

            if (!gametime.ContainsKey(gameId))
            {
                gametime.Add(gameId, time);
            }
            else
            {
                gametime[gameId] += time;
            }

            SaveSettingsValue("QuizGameTime", gametime);
        }

        /// <summary>
        /// Returns the single stored (game id, credit) pair, or null when there is none. The pair
        /// is not filtered by game, so Item1 tells which game the credit belongs to.
        /// </summary>
        public Tuple<uint, uint> GetAvailableCredit()
        {
            var item = Preferences.Get("QuizGameAvailableCredit", null);
            Tuple<uint, uint> result = null;

            if (item != null)
            {
                result = JsonConvert.DeserializeObject<Tuple<uint, uint>>(item);
            }

            return result;
        }

        /// <summary>
        /// Setting the credit for one game overwrites the pair stored for any previous game, and a
        /// null id clears it.
        /// </summary>
        public void SetAvailableCreditByGame(uint? gameId, uint credit)
        {
            if (gameId == null)
            {
                if (Preferences.ContainsKey("QuizGameAvailableCredit"))
                {
                    Preferences.Remove("QuizGameAvailableCredit");
                }

                return;
            }

            var value = JsonConvert.SerializeObject(new Tuple<uint, uint>(gameId.Value, credit));
            Preferences.Set("QuizGameAvailableCredit", value);
        }

        /// <summary>
        /// An unknown quiz returns null. These times are stored under "QuizTime", which is
        /// unrelated to the "QuizGameTime" totals.
        /// </summary>
        public TimeSpan? GetClosedQuizElapsedTimeById(uint quizId)
        {
            var quizTimes = GetSettingsValue<Dictionary<uint, TimeSpan?>>("QuizTime");
            quizTimes.TryGetValue(quizId, out TimeSpan? result);
            return result;
        }

        public void SetClosedQuizElapsedTimeById(uint quizId, TimeSpan time)
        {
            var times = new Dictionary<uint, TimeSpan?>(GetSettingsValue<Dictionary<uint, TimeSpan?>>("QuizTime"))
            {
                [quizId] = time
            };
            SaveSettingsValue("QuizTime", times);
        }

        /// <summary>
        /// Follows the same single-slot pattern as the credit: one (game id, count) pair, cleared
        /// by a null id.
        /// </summary>
        public void SetMaxSuccessQuizByGame(uint? gameId, uint successQuizNumber)
        {
            if (gameId == null)
            {
                if (Preferences.ContainsKey("MaxSuccessQuiz"))
                {
                    Preferences.Remove("MaxSuccessQuiz");
                }

                return;
            }

            var value = JsonConvert.SerializeObject(new Tuple<uint, uint>(gameId.Value, successQuizNumber));
            Preferences.Set("MaxSuccessQuiz", value);
        }

        /// <summary>
        /// Returns null when nothing is stored, and otherwise the last saved pair whatever game it
        /// belongs to.
        /// </summary>
        public Tuple<uint, uint> GetMaxSuccessQuiz()
        {
            var item = Preferences.Get("MaxSuccessQuiz", null);
            Tuple<uint, uint> result = null;

            if (item != null)
            {
                result = JsonConvert.DeserializeObject<Tuple<uint, uint>>(item);
            }

            return result;
        }

        /// <summary>
        /// An unknown app id returns null.
        /// </summary>
        public StandaloneGame GetActiveStandaloneGameByAppId(string appId)
        {
            var activeStandaloneGames = GetSettingsValue<Dictionary<string, StandaloneGame>>("ActiveStandaloneGames");
            activeStandaloneGames.TryGetValue(appId, out StandaloneGame result);
            return result;
        }

        public void SetActiveStandaloneGameByAppId(string appId, StandaloneGame game)
        {
            // A null game removes the stored games of every app, not just appId's. When nothing is
            // stored yet, a null game is saved as a null entry for appId instead.
            if (game == null && Preferences.ContainsKey("ActiveStandaloneGames"))
            {
                Preferences.Remove("ActiveStandaloneGames");
                return;
            }

            var activeStandaloneGames = new Dictionary<string, StandaloneGame>(GetSettingsValue<Dictionary<string, StandaloneGame>>("ActiveStandaloneGames"))
            {
                [appId] = game
            };
            SaveSettingsValue("ActiveStandaloneGames", activeStandaloneGames);
        }
    }
}
