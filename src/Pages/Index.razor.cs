/*
 * Runs the countdown page: on load it sets up the shared helpers once, copies their display and
 * sound settings, starts a one-second timer and pushes the volume to the browser. Each tick takes
 * a fresh countdown snapshot from the helpers and re-renders, and Dispose stops the timer.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using MudBlazor.Services;

namespace Signal.Pages
{
    public partial class Index : IDisposable
    {
        [Inject] private IConfiguration configuration { get; set; }
        [Inject] private IJSRuntime _jsRuntime { get; set; }      
        [Inject] private Helpers helpers_ { get; set; }
        [Inject] private IResizeService ResizeService { get; set; }
        [Inject] private ILocalStorageService localStorage { get; set; }
        [Inject] private HttpClient Http { get; set; }
        private CountdownView Data { get; set; }
        private bool ImgOn { get; set; }
        private string TextCommon { get; set; }
        private bool TextCommonOn { get; set; }
        private bool TextPointOn { get; set; }
        private string ImgPath { get; set; }
        private int TimePreSound { get; set; }
        private double Volume { get; set; }
                
        private SequenceCities[] sequenceCities;

        public Timer timer;
        private bool isLast = false;
        protected override async Task OnInitializedAsync()
        {
            // The guard keeps Initialize to a single run; later loads reuse the settings it
            // already loaded.
            if (!helpers_.IsInitialized)
            {                
               await helpers_.Initialize(Http, localStorage, configuration, this);
            }

            ImgOn = helpers_.ImgOn;
            TextCommonOn = helpers_.TextCommonOn;
            TextPointOn = helpers_.TextPointOn;
            ImgPath = helpers_.ImgPath;
            TextCommon = helpers_.TextCommon;
            TimePreSound = helpers_.TimePreSound;
            Volume = helpers_.Volume;
            CreateTimer();
            // The JS side gets a 0–1 fraction, so a Volume of 75 becomes 0.75 and 33.333 becomes
            // 0.33.
            await _jsRuntime.InvokeAsync<string>("VolumeChange", Math.Round(Volume / 100, 2));
        }
        int _Width;
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {            
            if (firstRender)
            {
                var size = await ResizeService.GetBrowserWindowSize();
                // The width is read only on first render and is not refreshed here.
                _Width = size.Width;
            }
        }

        public void CreateTimer()
        {
            // A due time of 0 fires the first tick at once, then every 1000 ms on a thread-pool
            // thread.
            this.timer = new Timer(CallbackTimer, null, 0, 1000);
        }
        public async Task PlaySound(string sound)
        {
            if (helpers_.SoundOn)
            {                
               await _jsRuntime.InvokeAsync<string>("PlayAudio", sound);
            }
        }

        private void CallbackTimer(object obj)
        {
            // A null snapshot skips the tick without rendering.
            Data = helpers_.Countdown();

            if (Data == null)
                return;
            // The first tick at zero seconds with no next point only sets isLast and skips
            // rendering; later ticks in that state render normally.
            if (Data.Seconds == 0 && Data.PointNext == null && !isLast)
            {
                isLast = true;
                return;
            }
            StateHasChanged();
        }

        public void Dispose()
        {
            // The timer is null when CreateTimer never ran, so it is disposed conditionally.
            this.timer?.Dispose();
        }
    }
}
