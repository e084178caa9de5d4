/*
 * Loads display and sound settings, taking each from browser local storage when it holds the key
 * and from app configuration otherwise, then downloads a JSON array of timed points and derives a
 * countdown view from it. Initialize must finish before Countdown can return anything but null.
 * Countdown rescans the array against the current local time on every call. A failed download
 * leaves the array null, so Countdown returns null.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.Extensions.Configuration;

namespace Signal
{
    public class SequenceCities
    {
        public DateTime? Date { get; set; }
        public string Point { get; set; }
        public string Text { get; set; }
        public bool Common { get; set; }
    }

    public class CountdownView
    {
        public SequenceCities PointCur { get; set; }
        public SequenceCities PointNext { get; set; }
        public long Seconds { get; set; }
    }

    public class Helpers
    {
        public bool IsInitialized { get; private set; }
        public bool SoundOn { get; private set; }
        public bool ImgOn { get; private set; }
        public string ImgPath { get; private set; }
        public bool TextCommonOn { get; private set; }
        public string TextCommon { get; private set; }
        public bool TextPointOn { get; private set; }
        public int TimePreSound { get; private set; }
        public double Volume { get; private set; }

        /// <summary>
        /// Countdown takes the first entry dated after now as the next point, so the array must be
        /// sorted by Date ascending. An entry with a null Date never compares greater, so it is
        /// never chosen as next.
        /// </summary>
        public SequenceCities[] sequenceCities;

        public async Task Initialize(HttpClient http, ILocalStorageService localStorage, IConfiguration configuration, object page)
        {
            // A value saved in the browser's local storage wins over the one in appsettings.json.
            async Task<T> Setting<T>(string key) =>
                await localStorage.ContainKeyAsync(key) ? await localStorage.GetItemAsync<T>(key) : configuration.GetValue<T>(key);

            SoundOn = await Setting<bool>("SoundOn");
            ImgOn = await Setting<bool>("ImgOn");
            ImgPath = await Setting<string>("ImgPath");
            TextCommonOn = await Setting<bool>("TextCommonOn");
            TextCommon = await Setting<string>("TextCommon");
            TextPointOn = await Setting<bool>("TextPointOn");
            TimePreSound = await Setting<int>("TimePreSound");
            Volume = await Setting<double>("Volume");
            // Any exception from the request or the JSON parse ends in a null array rather than
            // failing Initialize.
            try
            {
                sequenceCities = await http.GetFromJsonAsync<SequenceCities[]>(await Setting<string>("DataFile"));
            }
            catch (Exception)
            {
                sequenceCities = null;
            }
            // Set even when loading failed, so it marks only that the settings were read.
            IsInitialized = true;
        }

        public CountdownView Countdown()
        {
            if (sequenceCities == null || sequenceCities.Length == 0)
                return null;
            var now = DateTime.Now;
            // Example with points at -10, +10 and +20 minutes: next is 1, so the current point is
            // 0. If the first point is still ahead, next is 0 and Math.Max makes it both current
            // and next. If none is ahead, the last point is current with no next point and Seconds
            // left at 0.
            int next = Array.FindIndex(sequenceCities, p => p.Date > now);
            if (next < 0)
                return new CountdownView { PointCur = sequenceCities[^1] };
            // The long cast truncates toward zero, so 599.9 seconds remaining becomes 599.
            return new CountdownView
            {
                PointCur = sequenceCities[Math.Max(next - 1, 0)],
                PointNext = sequenceCities[next],
                Seconds = (long)(sequenceCities[next].Date.Value - now).TotalSeconds
            };
        }
    }
}
